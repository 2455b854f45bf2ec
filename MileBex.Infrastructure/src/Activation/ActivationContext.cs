namespace Activation
{
    /// <summary>
    /// What one client counts while it runs: the usage counter that HandleCompletion advances.
    /// </summary>
    internal class ActivationContext
    {
        /// <summary>
        /// The usage counted so far.
        /// </summary>
        internal int cd75ba9188b4c1954f1efa44e4dca5312;

        internal ActivationContext(ActivationClient client)
        {
            Client = client;
        }

        internal ActivationClient Client { get; set; }

        internal void Reset()
        {
            cd75ba9188b4c1954f1efa44e4dca5312 = 0;
        }
    }
}
