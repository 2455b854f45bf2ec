/*
 * Exposes the static MileBexCommands composite commands through instance properties, so XAML in
 * data templates can bind to them through an object.
 */
using Microsoft.Practices.Composite.Presentation.Commands;

namespace MileBex.Infrastructure
{
    /// <summary>
    /// This class is used for data-binding the command in a data template
    /// </summary>
    public class MileBexCommandProxy
    {
        #region ICommandProxy Members

        /// <summary>
        /// Each getter reads the static property on every access, so a replaced command is returned
        /// from then on. The properties are virtual so that a subclass can supply other commands.
        /// </summary>
        public virtual CompositeCommand SaveAllCommand
        {
            get { return MileBexCommands.SaveAllCommand; }
        }
        public virtual CompositeCommand LoadAllCommand
        {
            get { return MileBexCommands.LoadAllCommand; }
        }

        public virtual CompositeCommand SubmitAllOrdersCommand
        {
            get { return MileBexCommands.SubmitAllOrdersCommand; }
        }

        public virtual CompositeCommand CancelAllOrdersCommand
        {
            get
            {
                return MileBexCommands.CancelAllOrdersCommand;
            }
        }

        #endregion
    }
}
