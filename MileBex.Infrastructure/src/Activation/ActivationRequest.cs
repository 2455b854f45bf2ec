using System.Windows.Forms;

namespace Activation
{
    /// <summary>
    /// One request to activate a client: the name and password entered, its flags, and the
    /// answer of the activation dialog.
    /// </summary>
    public class ActivationRequest
    {
        public ActivationRequest(ActivationClient client)
        {
            Client = client;
        }

        /// <summary>
        /// The client the dialog works on.
        /// </summary>
        public ActivationClient Client { get; private set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public ToggleState Flags { get; set; }

        public bool IsTrial { get; set; }

        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// The activation dialog is not in the source, so every request ends as cancelled.
        /// </summary>
        public void ShowDialog()
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
