/*
 * Loads, saves and deletes license text for an ActivationClient from a file, a registry value or
 * an assembly resource, with the Storage property choosing which one. The three Try methods
 * swallow all exceptions and return false rather than throwing. Registry access goes through
 * TryOpenRegistryKey; when a path fails, StripLegacyPrefix may rewrite it so the same operation is
 * retried once more. CopyFrom clones one client into another, and the activation methods use it
 * after a dialog succeeds, then persist the result with TrySave.
 */
namespace Activation
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    using System.Windows.Forms;
    using System.Text;

    public partial class ActivationClient
    {
        [ComVisible(false)]
        public bool IsHidden
        {
            // EnsureLoaded runs before the options bit test, so the flag is read from loaded state
            // rather than from whatever options held before.
            get { EnsureLoaded(); return (options & Rights.Rights524288) != 0; }
        }
        [ComVisible(false)]
        public bool IsReadOnly
        {
            get { EnsureLoaded(); return (options & Rights.Rights1048576) != 0; }
            // The setter only works while propertyLocked is true; otherwise it throws before
            // options is changed. When it does work, it sets or clears just the Rights1048576 bit
            // and leaves the other option bits alone.
            set { if (!propertyLocked) { throw new System.InvalidOperationException(ResourceStrings.Get(2677)); } if (!value) { options &= ~Rights.Rights1048576; } else { options |= (Rights.Rights1048576); } }
        }
        public Assembly OwnerAssembly
        {
            get { return loadedAssembly; }
            set { loadedAssembly = value; }
        }

        #region Cloning
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual void CopyFrom(ActivationClient source)
        {
            // Core fields are copied first. The context, state and owned streams are then taken
            // over from source.
            CopyCoreState(source);
            ProductCode = source.ProductCode;
            context = source.context;
            ActivationContext activationContext = context;
            if (activationContext != null)
            {
                // The context object is shared with source rather than copied, so its Client
                // back-reference is moved to this instance. From then on the shared context
                // reports the copy as its owner.
                context.Client = this;
            }
            state = source.state;
            TransferState(source);
        }
        /// <summary>
        /// This moves ownership instead of sharing it. Each stream or resource reference is copied
        /// and then nulled on source, so afterwards only this instance holds them.
        /// </summary>
        void TransferState(ActivationClient source)
        {
            responseStream = source.responseStream;
            source.responseStream = null;
            pollResource = source.pollResource;
            source.pollResource = null;
            activeResource = source.activeResource;
            source.activeResource = null;
        }
        internal void CopyCoreState(ActivationClient source)
        {
            options = source.options;
            hashAlgorithm = source.hashAlgorithm;
            // The hash bytes go through CloneBytes, while publicKey and the other reference fields
            // below are assigned directly.
            hashValue = AssemblyHelpers.CloneBytes(source.hashValue);
            creationTime = source.creationTime;
            lastWriteTime = source.lastWriteTime;
            publicKey = source.publicKey;
            processorArchitecture = source.processorArchitecture;
            secondaryCode = source.secondaryCode;
            publicKeyToken = source.publicKeyToken;
            majorVersion = source.majorVersion;
            minorVersion = source.minorVersion;
            buildVersion = source.buildVersion;
            compressionMethod = source.compressionMethod;
            hashAlgorithmFlags = source.hashAlgorithmFlags;
            reminderThreshold = source.reminderThreshold;
            revisionVersion = source.revisionVersion;
            probeSpec = source.probeSpec;
            // AssemblyName.Clone gives this client its own AssemblyName object, so later edits to
            // either name do not affect the other.
            expectedAssemblyName = (source.expectedAssemblyName != null) ? source.expectedAssemblyName.Clone() as AssemblyName : null;
            UpdateState(true);
        }
        #endregion Cloning

        #region Load and Save
        public Level Storage
        {
            get { return storageKind; }
            // Changing the storage location resets state and itemState to their starting values
            // before UpdateState runs. Anything loaded from the previous location is no longer
            // treated as current.
            set { storageKind = value; state = Permissions.Option1; itemState = ItemState.Idle; UpdateState(); }
        }
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool TryLoad()
        {
            // Every failure path ends as false: a missing file, an absent registry value, a
            // missing resource, or the default branch's exception. The outer catch swallows them
            // all.
            bool success = false;
            try
            {
                switch (storageKind)
                {
                    case Level.Low:
                        // File.OpenText throws when the file is missing; that exception is caught
                        // below, and the method returns false.
                        using (StreamReader sr = File.OpenText(FilePath))
                        {
                            LicenseData = AssemblyHelpers.NormalizeText(sr.ReadToEnd());
                            success = true;
                        }
                        break;
                    case (Level.Medium):
                        Microsoft.Win32.RegistryKey key = null; string valueName = null; String name = RegistryPath;
                        // The loop ends either on the first successful read or when
                        // StripLegacyPrefix returns null. A failed attempt against the first path
                        // is therefore retried against the rewritten path, if there is one.
                        while (true)
                        {
                            try
                            {
                                if (TryOpenRegistryKey(ref key, ref valueName, name, false))
                                {
                                    using (key)
                                    {
                                        object value = key.GetValue(valueName);
                                        // Only two value kinds are accepted: a byte array, decoded
                                        // as UTF-8 (the form TrySave writes), or a string. A value
                                        // of any other type leaves success false and triggers the
                                        // fallback path.
                                        if (value != null)
                                        {
                                            byte[] rawData = value as Byte[];
                                            if (rawData != null)
                                            {
                                                LicenseData = AssemblyHelpers.NormalizeText(Encoding.UTF8.GetString(rawData, 0, rawData.Length));
                                                success = true;
                                            }
                                            else if (value is String)
                                            {
                                                LicenseData = AssemblyHelpers.NormalizeText((String)value);
                                                success = true;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            if (success)
                            {
                                break;
                            }
                            name = StripLegacyPrefix(name);
                            if (name == null)
                            {
                                break;
                            }
                        }
                        break;
                    case (Level.High):
                        string emrs = resourceName;
                        // CaptureCallingAssembly is called before loadedAssembly is used by either
                        // resource lookup below.
                        CaptureCallingAssembly();

                        // Without a comma, resourceName is an embedded manifest resource name,
                        // read as ASCII text. With a comma, it is split into a base name and a key
                        // for ResourceManager. For example, "Base,Key" gives fileName "Base" and
                        // resName "Key".
                        int emrsPos = emrs.IndexOf(',');
                        if (emrsPos == -1)
                        {
                            using (Stream s = loadedAssembly.GetManifestResourceStream(emrs))
                                if (s != null)
                                {
                                    StreamReader sr = new StreamReader(s, Encoding.ASCII);
                                    LicenseData = sr.ReadToEnd();
                                    sr.Close();
                                    s.Close();
                                    success = true;
                                }
                        }
                        else
                        {
                            string fileName = emrs.Substring(0, emrsPos);
                            // One fixed substring, taken from the resource table, is removed from
                            // the base name before it is handed to ResourceManager.
                            fileName = fileName.Replace(ResourceStrings.Get(3876), "");
                            string resName = emrs.Substring(emrsPos + 1);
                            ResourceManager mgr = new ResourceManager(fileName, loadedAssembly);
                            LicenseData = mgr.GetObject(resName) as String;
                            mgr.ReleaseAllResources();
                            success = true;
                        }
                        break;
                    default:
                        throw new InvalidOperationException(ResourceStrings.Get(3897));
                }
            }
            catch { }
            return success;
        }

        string StripLegacyPrefix(string path)
        {
            // This returns the rewritten path only when the input starts with the prefix being
            // checked; any other path gives null. The callers' retry loops stop on that null.
            if (path.StartsWith(ResourceStrings.Get(3962)))
            {
                return path.Replace(ResourceStrings.Get(3962), ResourceStrings.Get(3983));
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool TrySave()
        {
            bool success = false;
            try
            {
                switch (storageKind)
                {
                    case Level.Low:
                        using (StreamWriter sw = File.CreateText(FilePath))
                        {
                            sw.Write(ProductCode);
                            success = true;
                        }
                        break;
                    case Level.Medium:
                        Microsoft.Win32.RegistryKey key = null; string valueName = null; String name = RegistryPath;
                        while (true)
                        {
                            try
                            {
                                if (TryOpenRegistryKey(ref key, ref valueName, name, true))
                                {
                                    using (Microsoft.Win32.RegistryKey rk = key)
                                    {
                                        // The text is stored as a UTF-8 byte array. TryLoad
                                        // decodes it back through its byte[] branch.
                                        byte[] buf = System.Text.Encoding.UTF8.GetBytes(ProductCode);
                                        key.SetValue(valueName, buf);
                                        success = true;
                                    }
                                }
                            }
                            catch { }
                            if (success)
                            {
                                break;
                            }
                            name = StripLegacyPrefix(name);
                            if (name == null)
                            {
                                break;
                            }
                        }
                        break;
                    case Level.High:
                        throw new InvalidOperationException(ResourceStrings.Get(4038));
                    default:
                        throw new InvalidOperationException(ResourceStrings.Get(3897));
                }
            }
            catch { }
            return success;
        }
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool TryDelete()
        {
            // A successful return means nothing is left to remove at the chosen location. The High
            // level and unknown levels therefore report success without doing anything.
            bool success = false;
            try
            {
                switch (storageKind)
                {
                    case Level.Low:
                        try
                        {
                            if (File.Exists(FilePath))
                            {
                                File.Delete(FilePath);
                                // Success is reported only when the file existed and was deleted.
                                // A missing file returns false.
                                success = true;
                            }
                        }
                        catch { }
                        break;
                    case Level.Medium:
                        Microsoft.Win32.RegistryKey key = null; string valueName = null; String name = RegistryPath;
                        while (true)
                        {
                            try
                            {
                                // The key is opened with createIfMissing set to true, so
                                // CreateSubKey will create a missing key before the value is
                                // deleted.
                                if (TryOpenRegistryKey(ref key, ref valueName, name, true))
                                {
                                    using (Microsoft.Win32.RegistryKey rk = key)
                                    {
                                        // Passing false to DeleteValue means a value that is
                                        // already absent does not throw. An opened key with no
                                        // value still counts as success.
                                        key.DeleteValue(valueName, false);
                                        success = true;
                                    }
                                }
                            }
                            catch { }
                            if (success)
                            {
                                break;
                            }
                            name = StripLegacyPrefix(name);
                            if (name == null)
                            {
                                break;
                            }
                        }
                        break;
                    case Level.High:
                        success = true; // ignore it silently
                        break;
                    default:
                        success = true;
                        break;
                }
            }
            catch { }
            return success;
        }
        string DefaultFilePath()
        {
            try
            {
                // The default path sits beside the executable: its directory, the file name
                // without its extension, and a fixed suffix. For example, an executable at
                // C:\App\tool.exe gives C:\App\tool followed by that suffix.
                String processPath = System.Windows.Forms.Application.ExecutablePath;
                String name = System.IO.Path.GetFileNameWithoutExtension(processPath);
                processPath = System.IO.Path.GetDirectoryName(processPath);
                processPath = System.IO.Path.Combine(processPath, name + ResourceStrings.Get(4151));
                return processPath;
            }
            catch { }
            return String.Empty;
        }
        string DefaultRegistryPath()
        {
            try
            {
                // The default key path is built from a fixed prefix, then a name derived from
                // fallbackUrl (set through EncodedData), then a fixed suffix. Any exception gives
                // an empty string.
                String name = AssemblyHelpers.ComputeKeyName(fallbackUrl);
                name = ResourceStrings.Get(4168) + name + ResourceStrings.Get(4191);
                return name;
            }
            catch { }
            return String.Empty;
        }

        public string FilePath
        {
            get
            {
                // Only a non-empty result is kept. If DefaultFilePath returned an empty string,
                // the next read calls it again.
                if (filePath == null || filePath.Length == 0)
                {
                    filePath = DefaultFilePath();
                }
                return filePath;
            }
            set { filePath = value; }
        }

        public String ResourceName
        {
            get { return resourceName; }
            set { resourceName = value; }
        }
        bool TryOpenRegistryKey(ref Microsoft.Win32.RegistryKey key, ref string valueName, string path, bool createIfMissing)
        {

            try
            {
                // Paths without a backslash are rejected before any parsing. Callers rely on a
                // false result here to move on to the fallback path.
                int slash = path.LastIndexOf('\\');
                if (slash == -1)
                {
                    return false;
                }
                // Text after the last '@' is the value name, and the path is cut there. Without an
                // '@', the value name is empty, which addresses the key's default value. For
                // example, "X\Y\Z@V" gives valueName "V" and key path "X\Y\Z".
                int at = path.LastIndexOf('@');
                if (at == -1)
                {
                    valueName = String.Empty;
                }
                else
                {
                    valueName = path.Substring(at + 1);
                    path = path.Substring(0, at);
                }
                if (path.StartsWith(ResourceStrings.Get(4222)))
                {
                    key = Microsoft.Win32.Registry.LocalMachine;
                    // After a root hive is matched, a fixed number of leading characters is
                    // dropped, so the rest is opened as a subkey path relative to that hive.
                    path = path.Substring(5);
                }
                else if (path.StartsWith(ResourceStrings.Get(4231)))
                {
                    key = Microsoft.Win32.Registry.ClassesRoot;
                    path = path.Substring(5);
                }
                else if (path.StartsWith(ResourceStrings.Get(4240)))
                {
                    key = Microsoft.Win32.Registry.CurrentUser;
                    path = path.Substring(5);
                }
                else if (path.StartsWith(ResourceStrings.Get(4249)))
                {
                    key = Microsoft.Win32.Registry.Users;
                    path = path.Substring(4);
                }
                else
                {
                    // An unrecognised root prefix returns false. In that case the key parameter
                    // may be left unchanged.
                    return false;
                }
                if (createIfMissing)
                {
                    key = key.CreateSubKey(path);
                }
                else
                {
                    // A read-only open returns null when the subkey is missing, so the method
                    // reports false without throwing.
                    key = key.OpenSubKey(path, false);
                }
                return key != null;
            }
            catch { }
            return false;
        }

        public string RegistryPath
        {
            get
            {
                if (registryPath == null || registryPath.Length == 0)
                {
                    // Once a non-empty path is cached here, later changes made through EncodedData
                    // no longer affect it unless RegistryPath is set again.
                    registryPath = DefaultRegistryPath();
                }
                return registryPath;
            }
            set { registryPath = value; }
        }
        #endregion

        public string EncodedData
        {
            get { return fallbackUrl; }
            set
            {
                // Null and empty input are rejected with an ArgumentException, before any state
                // changes.
                if (AssemblyHelpers.IsNullOrEmpty(value)) throw new System.ArgumentException(ResourceStrings.Get(4256));
                // State is reset even if the Base64 decode below then fails.
                state = Permissions.Option1; itemState = ItemState.Idle;
                UpdateState();
                try
                {
                    if (value == null) value = String.Empty;
                    // Invalid Base64 throws inside the try. The catch then clears encodedBytes but
                    // leaves fallbackUrl as it was. Input that decodes to zero bytes changes
                    // neither field.
                    Byte[] encVal = System.Convert.FromBase64String(value);
                    if (!AssemblyHelpers.IsNullOrEmpty(encVal))
                    {
                        encodedBytes = encVal;
                        fallbackUrl = value;
                    }
                }
                catch { encodedBytes = null; }
            }
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool ActivateUser(string name, string password)
        {
            return Activate(name, password, ToggleState.Disabled);
        }
        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool Activate(string name, string password, ToggleState flags)
        {
            ActivationRequest request = new ActivationRequest(this);
            request.Name = name;
            request.Password = password;
            request.Flags = flags;
            return RunActivation(request);
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        public virtual bool Activate(ActivationRequest args)
        {
            return RunActivation(args);
        }
        internal bool RunActivation(ActivationRequest args)
        {
            // The dialog is skipped, and the call succeeds at once, only when three conditions all
            // hold: no flags were passed, RequiresActivation reports false, and this is not a
            // trial request for an evaluation client.
            if ((args.Flags == default(ToggleState))
                && !RequiresActivation()
                && !(args.IsTrial && IsEvaluation))
            {
                return true;
            }

            args.ShowDialog();
            switch (args.DialogResult)
            {
                case DialogResult.Cancel:
                    break;
                default:
                    // Any dialog result other than Cancel is accepted when two checks pass: the
                    // dialog's client is valid, and it is not an evaluation trial whose
                    // ExpirationDate has already passed.
                    if (
                        !args.Client.IsInvalid() &&
                        !(args.IsTrial && args.Client.IsEvaluation &&
                         DateTime.Now > args.Client.ExpirationDate)
                        )
                    {
                        // The state is copied and saved only when the license text actually
                        // changed. CopyFrom also takes over args.Client's streams and context, and
                        // the result of TrySave does not affect the true return value.
                        if (LicenseData != args.Client.LicenseData)
                        {
                            CopyFrom(args.Client);
                            TrySave();
                        }
                        return true;
                    }
                    break;

            }
            // This is reached on Cancel or on a rejected result. The context is reset only when
            // this client's own state is still valid, and false is returned either way.
            if (!IsInvalid())
            {
                Context.Reset();
            }
            return false;
        }
    }
}
