/*
 * Checks where and by whom the class is being run, talks to a license server, and records the
 * outcome as flag bits in `state`, with the caught exception for each failed step kept in `errors`
 * under that step's flag. IsHostMatch reads a value from a host assembly through reflection and
 * tests its text against the '#'-separated patterns in probeSpec. VerifyAssemblyName and
 * VerifyAssemblyFile check the assembly that CaptureCallingAssembly picks from the call stack once
 * and keeps in loadedAssembly. Activation, validation, deactivation, usage reports and e-mail
 * activation all post form fields through PostAndReadXml, which returns the root element's inner
 * text. Reading State goes through EnsureState, which starts the check only while state still
 * equals Option1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace Activation
{
	public partial class ActivationClient
	{
		#region Properties
		/// <summary>
		/// Walks a chain of three properties by reflection: a public static property of a type in
		/// the host assembly, then two public instance properties, and turns the last value into
		/// text. An exception anywhere in the chain, including a missing assembly, type or
		/// property, is stored under Option1048576 and gives false.
		/// </summary>
		private bool IsHostMatch()
		{
			Assembly hostAssembly;
			Type hostType;
			PropertyInfo property;
			object current;
			object application;
			object value;
			string hostText;
			string[] patterns;
			string expression;
			Regex regex;
			try
			{
				hostAssembly = System.Reflection.Assembly.LoadWithPartialName(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2867));
				hostType = hostAssembly.GetType(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2888));
				property = hostType.GetProperty(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2933), BindingFlags.Static | BindingFlags.Public);
				current = property.GetValue(null, null);
				property = current.GetType().GetProperty(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2948), BindingFlags.Instance | BindingFlags.Public);
				application = property.GetValue(current, null);
				property = application.GetType().GetProperty(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2963), BindingFlags.Instance | BindingFlags.Public);
				value = property.GetValue(application, null);
				hostText = value.ToString();
				// Each '#'-separated piece gets a fixed resource string appended, goes through
				// AssemblyHelpers.cb390aa9318f57fa4b18027e9ebfd6aaa, and is compiled as a regex.
				// The first pattern that matches returns true; if none matches, the result is
				// false.
				patterns = probeSpec.Split('#');
				foreach (string pattern in patterns)
				{
					expression = AssemblyHelpers.cb390aa9318f57fa4b18027e9ebfd6aaa(pattern + ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2970));
					regex = new Regex(expression);
					if (regex.IsMatch(hostText))
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				errors[Permissions.Option1048576] = ex;
				return false;
			}

			return false;
		}
		private bool IsExcludedAssembly(string assemblyName)
		{
			// The name is upper-cased before the suffix test, so the comparison is against the
			// upper-case form of the name.
			assemblyName = assemblyName.ToUpper();
			string[] excludedSuffixes = {
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2973),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3006),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3039),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3072),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3105),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3138),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3171),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3204),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3237),
				ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3270) };
			foreach (string suffix in excludedSuffixes)
			{
				if (assemblyName.EndsWith(suffix))
				{
					return true;
				}
			}

			return false;
		}
		private void CaptureCallingAssembly()
		{
			try
			{
				// Runs the stack scan only once. After an assembly has been captured, later calls
				// keep it even if the call stack is different.
				if (this.loadedAssembly == null)
				{
					StackTrace stackTrace = new StackTrace(false);
					// Frames are scanned from the innermost outward, and frame 0 is this method
					// itself. The first assembly whose full name is not excluded wins, so this
					// class's own assembly is chosen unless its name ends in one of the excluded
					// suffixes.
					for (int i = 0; i < stackTrace.FrameCount; i++)
					{
						StackFrame frame = stackTrace.GetFrame(i);
						MethodBase method = frame.GetMethod();
						if (method == null) continue;
						Type declaringType = method.DeclaringType;
						if (declaringType == null) continue;
						Assembly candidate = declaringType.Assembly;
						if (!IsExcludedAssembly(candidate.GetName().FullName))
						{
							this.loadedAssembly = candidate;
							return;
						}
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		///  Security: AssemblyName of the client assembly
		/// </summary>
		internal bool VerifyAssemblyName()
		{
			try
			{
				// Needs both an expected name and a captured assembly. If the stack scan failed or
				// found nothing, loadedAssembly stays null and the method returns false.
				CaptureCallingAssembly();
				if (expectedAssemblyName == null || this.loadedAssembly == null)
				{
					return false;
				}
				AssemblyName actualName = this.loadedAssembly.GetName();
				// Each bit set in nameFlags turns on one comparison, and every comparison that is
				// turned on must pass. For example, with only Features.Write set, an assembly at
				// 2.5 passes against an expected 2.0, because only the Major parts are compared.
				if ((nameFlags & Features.c5126e66ef31c1fc5d3cf3f98d3aa43f6) != 0)
				{
					if (actualName.Name != expectedAssemblyName.Name)
					{
						return false;
					}
				}
				if ((nameFlags & Features.Write) != 0)
				{
					if (actualName.Version.Major != expectedAssemblyName.Version.Major)
					{
						return false;
					}
				}
				if ((nameFlags & Features.c6d451d158b9ba3de94350dfda000221d) != 0)
				{
					if (actualName.Version.Minor != expectedAssemblyName.Version.Minor)
					{
						return false;
					}
				}
				if ((nameFlags & Features.Delete) != 0)
				{
					if (actualName.Version.Build != expectedAssemblyName.Version.Build)
					{
						return false;
					}
				}
				if ((nameFlags & Features.c298600bcf730aa17ef0640ac6e3a59d1) != 0)
				{
					if (actualName.Version.Revision != expectedAssemblyName.Version.Revision)
					{
						return false;
					}
				}
				if ((nameFlags & Features.Export) != 0)
				{
					// Compares 8 bytes of the two public key tokens, starting at offset 0 in each,
					// through AssemblyHelpers.c4bcde71b4c8b9713b8df78cfca71d5eb.
					if (!AssemblyHelpers.c4bcde71b4c8b9713b8df78cfca71d5eb(actualName.GetPublicKeyToken(), 0, expectedAssemblyName.GetPublicKeyToken(), 0, 8))
					{
						return false;
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				errors[Permissions.Option65536] = ex;
			}
			return false;
		}

		/// <summary>
		///  Security: verifies the file of the client assembly.
		///  An assembly without a public key fails the check.
		/// </summary>
		private bool VerifyAssemblyFile()
		{
			try
			{
				// Uses the loadedAssembly that VerifyAssemblyName captured. If it is still null,
				// the exception is stored under Option131072 and the result is false.
				byte[] publicKey = loadedAssembly.GetName().GetPublicKey();
				if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(publicKey))
				{
					return false;
				}
				string location = this.loadedAssembly.Location;
				bool failed = false;
				// The verifier gets the file location, true, and a ref flag. If the flag comes
				// back set, the result is false whatever value the verifier returned.
				bool verified = AssemblyFileVerifier.ceb888a3dd42affcd9a55929cd45e655f(location, true, ref failed);
				if (failed)
				{
					return false;
				}

				return verified;
			}
			catch (Exception ex)
			{
				errors[Permissions.Option131072] = ex;
			}
			return false;
		}

		#endregion



		#region Externals

		internal void HandleStateChange(object sender, EventArgs e)
		{
			// Disposes the poll resource before setting Option8192 and raising StateChanged. The
			// event is raised with this client as sender, and the incoming sender and arguments
			// are ignored.
			DisposePollResource();
			state |= Permissions.Option8192;
			if (this.stateChangedHandler != null)
			{
				this.stateChangedHandler(this, EventArgs.Empty);
			}
		}


		internal void HandleCompletion(object sender, EventArgs e)
		{
			// Each call adds 5 to the shared counter on Context, and nothing happens until the
			// counter reaches reminderThreshold. For example, with a threshold of 12 and a counter
			// starting at 0, the counter goes to 5, 10 and then 15, so the third call fires.
			// Because the counter is not reset here, every later call fires again.
			Context.cd75ba9188b4c1954f1efa44e4dca5312 += 5;
			if (Context.cd75ba9188b4c1954f1efa44e4dca5312 < reminderThreshold) return;
			DisposeActiveResource();
			state |= Permissions.Option16384;
			if (completedHandler != null)
			{
				this.completedHandler(this, EventArgs.Empty);
			}
		}

		#endregion


		#region Thread
		public event EventHandler StateChanged
		{
			// Synchronized accessors lock on the instance while the delegate field is being
			// combined or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				stateChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				stateChangedHandler -= value;
			}
		}
		private void DisposePollResource()
		{
			try
			{
				if (pollResource != null)
				{
					// The field is cleared only after c75ae634028c7fb865e0bf2c2a6a1660a returns.
					// If that call throws, the exception is swallowed and the reference stays in
					// the field for a later attempt.
					pollResource.c75ae634028c7fb865e0bf2c2a6a1660a();
					pollResource = null;
				}//End if
			}
			catch
			{
			}//End try
		}

		public event EventHandler Completed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				completedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				completedHandler -= value;
			}
		}

		private void DisposeActiveResource()
		{
			try
			{
				if (activeResource != null)
				{
					activeResource.c75ae634028c7fb865e0bf2c2a6a1660a();
					activeResource = null;
				}//End if
			}
			catch
			{
			}//End try
		}

		private void CloseResponseStream(bool flush)
		{
			try
			{
				if (this.responseStream != null)
				{
					if (flush)
					{
						// When flush is true, c4d41b22e44f67634c76139a82ee02715(1) runs before
						// Close. Either way the field is set to null once the stream is closed.
						this.responseStream.c4d41b22e44f67634c76139a82ee02715(1);
					}//End if
					this.responseStream.Close();
					this.responseStream = null;
				}//End If
			}
			catch
			{
			}//End try
		}

		#endregion


        public virtual Permissions State
        {
            get
            {
                // Reading State can start the whole check as a side effect.
                EnsureState();
                return state;
            }
        }

		/// <summary>
		/// if a protection-method failed, it saves the responsible error in a 
		/// list. This method allows to get the proper exception
		/// </summary>
		public Exception GetError(Permissions state)
		{
			// Entries are written by the methods that catch an exception, keyed by the flag they
			// were setting at the time, for example Option64 for the remote calls.
			return this.errors[state] as Exception;
		}

		/// <summary>
		/// Start the protection check
		/// If the check has been started before, there is no action performed
		/// </summary>
		internal void EnsureState()
		{
			// The check starts only when state equals Option1 exactly. Once any other bit has been
			// ORed in, or state has been reset to None, this method does nothing.
			if (this.state == Permissions.Option1)
			{
				c02c70e176d191a78445aa7e2ffc422ae();
			}//End if
		}



		internal ActivationContext Context
		{
			get
			{
				if (context == null)
				{
					// Created lazily through the virtual CreateContext, so a subclass can supply
					// its own context.
					context = CreateContext();
				}//End if
				return context;
			}
		}
		internal virtual ActivationContext CreateContext()
		{
			return new ActivationContext(this);
		}


		/// <summary>
		/// Sends the product code to the server and takes over the license
		/// that the server returns, if it is valid
		/// </summary>
		private void TryActivateRemote()
		{
			// Option64 is set before the request and stays set unless a valid license later resets
			// state to None.
			state |= Permissions.Option64;
			try
			{
                // The same three fields go to every server call that uses a product code:
                // ProductCode passed through c03f44380124b493c92f6273f3430aa7f, the Base64 of the
                // bytes from c13ed56876cee2009df86f1fc780b3dab, and clientSalt.
                string[] names = { ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3303), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3326), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3361) };
                string[] values = { c03f44380124b493c92f6273f3430aa7f(ProductCode), Convert.ToBase64String(c13ed56876cee2009df86f1fc780b3dab()), clientSalt};
				string content = PostAndReadXml(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3394), names, values);
				// An empty answer ends the call silently. Otherwise the answer goes through
				// cd8393a0ee3c6e19f9112f3dc5cfd27f9 and is checked again.
				if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content)) return;
				content = cd8393a0ee3c6e19f9112f3dc5cfd27f9(content);
				if (!AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content))
				{
					// The returned text is loaded into a new client built with fallbackUrl. Only
					// if that client's c659279618e9476089c67452c7a2a13ae returns true are its
					// values copied over. After that, state is reset to None, the data is saved,
					// and then ca8d1693f93f26ac18fe870d99419b52f is called.
					ActivationClient received = new ActivationClient(content, fallbackUrl);
					if (!received.c659279618e9476089c67452c7a2a13ae()) return;
					CopyFrom(received);
					state = Permissions.None;
					TrySave();
					ca8d1693f93f26ac18fe870d99419b52f();
				}//End if
			}//End try
			catch (Exception ex)
			{
				errors[Permissions.Option64] = ex;
			}//End try
		}

		/// <summary>
		///  Asks the server whether the license is still valid
		/// </summary>
		private void TryValidateRemote()
		{
			state |= Permissions.Option64;
			try
			{
                string[] names = { ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3303), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3326), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3361) };
                string[] values = { c03f44380124b493c92f6273f3430aa7f(ProductCode), Convert.ToBase64String(c13ed56876cee2009df86f1fc780b3dab()), clientSalt};
                string content = PostAndReadXml(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3411), names, values);
                if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content)) return;
                content = cd8393a0ee3c6e19f9112f3dc5cfd27f9(content);
                if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content)) return;
                // bool.Parse accepts only "true" or "false" in any letter case. Any other text
                // throws, and that exception is stored under Option64.
                bool isValid = bool.Parse(content);
                if (isValid)
                {
                    // A "true" answer clears every flag, not just Option64. A "false" answer
                    // leaves Option64 set.
                    state = Permissions.None;
                }//End if

			}//End try
			catch (Exception ex)
			{
				errors[Permissions.Option64] = ex;
			}//End try
		}

		/// <summary>
		///  Asks the server to lift the restriction
		/// </summary>
		private void TryDeactivateRemote()
		{
			state |= Permissions.Option32768;
			try
			{
                string[] names = { ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3303), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3326), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3361) };
                string[] values = { c03f44380124b493c92f6273f3430aa7f(ProductCode), Convert.ToBase64String(c13ed56876cee2009df86f1fc780b3dab()), clientSalt };
                string content = PostAndReadXml(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3474), names, values);
                if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content)) return;
                content = cd8393a0ee3c6e19f9112f3dc5cfd27f9(content);
                if (AssemblyHelpers.c4f1d36b665645bab8431a7e3aff422e3(content)) return;
                bool isValid = bool.Parse(content);
                if (isValid)
                {
                    // valid: clear the restriction flag
                    state &= ~Permissions.Option32768;
                }//End if

			}//End try
			catch (Exception ex)
			{
				errors[Permissions.Option32768] = ex;
			}//End try
		}

		/// <summary>
		///  Reports the usage to the server, if the option is set
		/// </summary>
		internal void SendUsageReport()
		{
			try
			{
				// Nothing is sent unless Rights4096 is set in options. The server's answer is
				// ignored and every exception is swallowed.
				if ((options & Rights.Rights4096) == 0) return;
                string[] names = { ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3303), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3326), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3361) };
                string[] values = { c03f44380124b493c92f6273f3430aa7f(ProductCode), Convert.ToBase64String(c13ed56876cee2009df86f1fc780b3dab()), clientSalt };
                PostAndReadXml(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3505), names, values);
            }//End try
			catch
			{
			}//End try
		}

		#region Creating Trials

        public Mode Activate(string email)
        {
            // Same as the two-argument overload, with an empty secondary code.
            return Activate(email, string.Empty);
        }


		//Sends the e-mail address to the server; the returned data is kept as license data.
		public Mode Activate(string email, string secondaryCode)
		{

			try
			{
				// Returns Compact when the e-mail check fails, and Standard when a non-empty
				// answer has been stored in LicenseData. It returns Extended when the answer is
				// empty or when anything throws.
				if (ce458ebce9da1a88fa850b1263124dff2(email) == false) return Mode.Compact;
				String[] names = { ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3572), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3326), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3585), ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3361) };
                string[] values = { c03f44380124b493c92f6273f3430aa7f(email), Convert.ToBase64String(c13ed56876cee2009df86f1fc780b3dab()), c03f44380124b493c92f6273f3430aa7f(secondaryCode), clientSalt};

				string content = PostAndReadXml(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3602), names, values);
				content = cd8393a0ee3c6e19f9112f3dc5cfd27f9(content);

				if(content != null && content.Length > 0){
				LicenseData = content;
				return Mode.Standard;}
			}
			catch
			{
			}
			return Mode.Extended;

		}
		#endregion



        /// <summary>
        /// External interface customization
        /// </summary>
        public virtual void ConfigureRequest(System.Net.HttpWebRequest request)
        {

        }

		#region Communication with the server (Posting XML data to the server)

		/// <summary>
		/// Posts form data to the server and returns the text of the xml answer
		/// </summary>
		/// <param name="method">Name of the server method which is appended to the service url</param>
		/// <param name="names">Names of the posted values</param>
		/// <param name="values">Posted values</param>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		public string PostAndReadXml(string method, string[] names, string[] values)
		{

			// Throws before any request is built if no service URL is set.
			if (serviceUrl == null || serviceUrl.Length == 0)
			{
				throw new InvalidOperationException(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3631));
			}
			string url = AssemblyHelpers.cd407e66ca4d2f87396ca1666d45fcf5f(serviceUrl, method);

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			// The override runs before Method and ContentType are assigned, so any values it gives
			// those two are overwritten. Its other settings are kept.
			ConfigureRequest(request);
			request.Method = ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3767);
			request.ContentType = ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3776);
			string body = AssemblyHelpers.c1d8c769944d24f89113915814b38dcc8(names, values);

			// The body is encoded as ASCII, so Encoding.ASCII turns any character outside ASCII
			// into '?'.
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(body);
			request.ContentLength = bytes.Length;
			// An empty body sends no request stream and only a ContentLength of 0.
			if (bytes.Length > 0)
			{
				Stream RequestStream = request.GetRequestStream();
				RequestStream.Write(bytes, 0, bytes.Length);
				RequestStream.Close();
			}
			WebResponse response = request.GetResponse();
			StreamReader sr = new StreamReader(response.GetResponseStream());
			string content = sr.ReadToEnd();
			if (content.Length > 0)
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, parsing does not fetch any external resource named in the
					// document.
					doc.XmlResolver = null;
					doc.LoadXml(content);
					// Only the root element's inner text is returned. For example, an answer of
					// <string>true</string> gives "true", which TryValidateRemote then parses.
					content = doc.DocumentElement.InnerText;
				}
				catch
				{
					// Any parse failure is replaced by a new exception with a fixed message, and
					// the original exception is not attached.
					throw new Exception(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(3843));
				}//End try
			}//End if
			return content;
		}
		#endregion

		public bool IsEvaluation
		{
			get
			{
				// Calls c659279618e9476089c67452c7a2a13ae before reading the Remove bit from
				// options.
				c659279618e9476089c67452c7a2a13ae();
				return ((options & Rights.Remove) != 0);
			}
			set
			{
				// Setting is allowed only while propertyLocked is true. Otherwise the setter
				// throws InvalidOperationException.
				if (!propertyLocked)
				{
					throw new InvalidOperationException(ResourceStrings.c3e15774208aae082fb2c10d90df5f145(2677));
				}
				if (value)
				{
					options |= Rights.Remove;
				}
				else
				{
					options &= ~Rights.Remove;
				}
			}
		}
	}
}
