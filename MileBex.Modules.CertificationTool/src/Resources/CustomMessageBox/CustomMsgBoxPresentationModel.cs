using MileBex.Infrastructure.ViewModel;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Regions;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace MileBex.Modules.CertificationTool.Resources.CustomMessageBox
{
    public class CustomMsgBoxPresentationModel : BaseViewModel
    {
        private string Subject = "Profile Test Tool Exception";
        private string EMailTo = "feedback@toolvendor.example";
        private string feedbackText = "We value your feedback and welcome any comments you may have to help improve our programs and services.";

        private string Body;
        private string _labelValue;
        public string _stack;
       


        public CustomMsgBoxPresentationModel()
        {
            ReportButton = new DelegateCommand<Object>(Report);
        }

        /// <summary>
        /// Closes the dialog, then opens the default mail client with a prefilled subject and body.
        /// %0D%0A is an encoded line break inside the mailto URI. The message and the stack are
        /// escaped, so characters such as &amp; or # in them stay in the body.
        /// </summary>
        private void Report(Object obj)
        {
            Window win = obj as Window;
            win.Close();

            // When no stack text is set, the body holds only the message and the feedback text.
            if (String.IsNullOrEmpty(stack))
                Body = Uri.EscapeDataString(LabelValue) + ".%0D%0A" + feedbackText;
            else
                Body = Uri.EscapeDataString(LabelValue) + "%0D%0AException: " + Uri.EscapeDataString(stack) + "%0D%0A" + feedbackText;

            string url = "mailto:" + EMailTo + "?subject=" + Subject + "&body=" + Body;
            System.Diagnostics.Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public string LabelValue {
            get
            {
                return _labelValue;
            }
            set
            {
                if (_labelValue != value)
                {
                    _labelValue = value;
                    OnPropertyChanged("LabelValue");
                }
            }
        }
        public string stack {
            get
            {
                return _stack;
            }
            set
            {
                if (_stack != value)
                {
                    _stack = value;
                    OnPropertyChanged("stack");
                }
            }
        }

        public ICommand ReportButton { get; private set; }
    }
}
