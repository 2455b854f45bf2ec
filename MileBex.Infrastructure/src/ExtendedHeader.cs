namespace MileBex.Infrastructure
{
    /// <summary>
    /// Adds icon uri and tool tip text to title
    /// </summary>
    public class ExtendedHeader
    {
        /// <summary>
        /// Plain holder with no change notification, so bindings do not see property changes made
        /// after they first read the values.
        /// </summary>
        private string _toolTip;
        private string _iconUri;
        private string _title;

        #region Properties

        /// <summary>
        /// ToolTip string
        /// </summary>
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        /// <summary>
        /// Shell icon location uri
        /// </summary>
        public string IconUri
        {
            get { return _iconUri; }
            set { _iconUri = value; }
        }

        /// <summary>
        /// Shell title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        #endregion Properties
    }
}
