using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Activation
{
    /// <summary>
    /// The fields and the check routines of the client that its other two parts use. The licence
    /// code's own check (its signature against EncodedData) is not in the source: it refuses every
    /// code, so no licence passes and every edition check answers false.
    /// </summary>
    public partial class ActivationClient
    {
        private Permissions state = Permissions.Option1;
        private ItemState itemState;
        private Hashtable errors = new Hashtable();
        private ActivationContext context;
        private Level storageKind;
        private string filePath;
        private string registryPath;
        private string resourceName;
        private string serviceUrl;
        private string fallbackUrl;
        private byte[] encodedBytes;
        private string clientSalt;
        private string licenseCode;
        private bool propertyLocked;
        private Assembly loadedAssembly;
        private EventHandler stateChangedHandler;
        private EventHandler completedHandler;
        private IDisposable pollResource;
        private IDisposable activeResource;
        private Stream responseStream;

        // The licence's content, read from the code by its decoder (not in the source).
        private Rights options;
        private AssemblyHashAlgorithm hashAlgorithm;
        private byte[] hashValue;
        private DateTime creationTime;
        private DateTime lastWriteTime;
        private DateTime expirationDate;
        private byte[] publicKey;
        private ProcessorArchitecture processorArchitecture;
        private string secondaryCode;
        private byte[] publicKeyToken;
        private int majorVersion;
        private int minorVersion;
        private int buildVersion;
        private int revisionVersion;
        private int compressionMethod;
        private int hashAlgorithmFlags;
        private int reminderThreshold;
        private string probeSpec;
        private AssemblyName expectedAssemblyName;
        private Features nameFlags;

        /// <summary>
        /// A client whose licence code is kept in the given storage: a file path, a registry path
        /// or a resource name.
        /// </summary>
        public ActivationClient(Level storage, string storagePath, string encodedData)
        {
            storageKind = storage;
            switch (storage)
            {
                case Level.Medium:
                    registryPath = storagePath;
                    break;
                case Level.High:
                    resourceName = storagePath;
                    break;
                default:
                    filePath = storagePath;
                    break;
            }
            EncodedData = encodedData;
        }

        /// <summary>
        /// A client holding the given licence code.
        /// </summary>
        public ActivationClient(string licenseData, string encodedData)
        {
            EncodedData = encodedData;
            LicenseData = licenseData;
        }

        public string ProductCode
        {
            get { return licenseCode; }
            set { licenseCode = value; }
        }

        /// <summary>
        /// The licence code; setting it starts the check anew.
        /// </summary>
        public string LicenseData
        {
            get { return licenseCode; }
            set { licenseCode = value; state = Permissions.Option1; itemState = ItemState.Idle; UpdateState(); }
        }

        public bool HasExpiration
        {
            get { EnsureLoaded(); return expirationDate != DateTime.MinValue; }
        }

        public DateTime ExpirationDate
        {
            get { EnsureLoaded(); return expirationDate; }
        }

        /// <summary>
        /// Drops what was worked out from the former data: the errors and the context; with
        /// coreChanged also the state, so the check runs again.
        /// </summary>
        internal void UpdateState(bool coreChanged = false)
        {
            errors.Clear();
            context = null;
            if (coreChanged)
            {
                state = Permissions.Option1;
            }
        }

        private void EnsureLoaded()
        {
            if (licenseCode == null)
            {
                TryLoad();
            }
        }

        /// <summary>
        /// The licence code's own check against EncodedData. Its routine is not in the source, so
        /// every code is refused.
        /// </summary>
        internal bool c659279618e9476089c67452c7a2a13ae()
        {
            EnsureLoaded();
            return false;
        }

        /// <summary>
        /// The protection check: without a code that passes its own check Option64 (no valid
        /// licence) stays set.
        /// </summary>
        private void c02c70e176d191a78445aa7e2ffc422ae()
        {
            state = c659279618e9476089c67452c7a2a13ae() ? Permissions.None : Permissions.Option64;
        }

        internal bool IsInvalid()
        {
            return State != Permissions.None;
        }

        private bool RequiresActivation()
        {
            return IsInvalid();
        }

        /// <summary>
        /// Whether a valid licence grants the edition: all of its bits, or with exact exactly its
        /// bits.
        /// </summary>
        public bool Vergleich(Capabilities capability, bool exact)
        {
            if (IsInvalid())
            {
                return false;
            }
            Capabilities granted = (Capabilities)options & (Capabilities)0xFF;
            return exact ? granted == capability : (granted & capability) == capability;
        }

        /// <summary>
        /// Whether the order is to be offered: while no valid licence is held.
        /// </summary>
        public bool ShowInfo()
        {
            return IsInvalid();
        }

        /// <summary>
        /// Offers to order a licence; true when the user accepts.
        /// </summary>
        public bool ShowOrder(string caption, string text)
        {
            return MessageBox.Show(text, caption, MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        /// <summary>
        /// Tells the subscribers that the licence changed.
        /// </summary>
        private void ca8d1693f93f26ac18fe870d99419b52f()
        {
            if (stateChangedHandler != null)
            {
                stateChangedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An address is accepted locally when it has text on both sides of its '@'.
        /// </summary>
        private bool ce458ebce9da1a88fa850b1263124dff2(string email)
        {
            int at = email == null ? -1 : email.IndexOf('@');
            return at > 0 && at < email.Length - 1;
        }

        /// <summary>
        /// Encodes a posted value: UTF-8 in Base64.
        /// </summary>
        private string c03f44380124b493c92f6273f3430aa7f(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? String.Empty));
        }

        /// <summary>
        /// Decodes a server answer encoded as the posted values are.
        /// </summary>
        private string cd8393a0ee3c6e19f9112f3dc5cfd27f9(string content)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(content));
        }

        /// <summary>
        /// The code of this machine sent with each request: the SHA-256 hash of its name.
        /// </summary>
        private byte[] c13ed56876cee2009df86f1fc780b3dab()
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
        }
    }
}
