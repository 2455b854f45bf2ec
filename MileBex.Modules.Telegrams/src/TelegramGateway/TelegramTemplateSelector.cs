using System.Windows;
using System.Windows.Controls;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    /// <summary>
    /// Resolves a template by resource key equal to the item's type name, falling back up to two
    /// base classes.
    /// </summary>
    public class TelegramTemplateSelector : DataTemplateSelector
    {

        public TelegramTemplateSelector() { }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter presenter = container as ContentPresenter;
            DataTemplate dataTemplate = null;

            if (item == null)
            {
                return null;
            }

            // Assumes the container is a ContentPresenter; any other container makes presenter
            // null and this line throws.
            dataTemplate = (presenter.TryFindResource(item.GetType().Name) as DataTemplate);

            if (dataTemplate == null)  // Look for DataTemplate in the base class.
            {
                dataTemplate = (presenter.TryFindResource(item.GetType().BaseType.Name) as DataTemplate);
            }

            if (dataTemplate == null && item.GetType().BaseType.BaseType != null)  // Look for DataTemplate in the base-base class.
            {
                // Lookup stops at the grandparent type, if there is one; a template keyed on a
                // deeper ancestor is never found, and the result may be null.
                dataTemplate = (presenter.TryFindResource(item.GetType().BaseType.BaseType.Name) as DataTemplate);
            }

            return dataTemplate;
        }
    }
}
