using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace MileBex.Embedded
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
	internal class UiResources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal UiResources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(UiResources.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("MileBex.Modules.Common.Properties.Resources", typeof(UiResources).Assembly);
					UiResources.resourceMan = resourceManager;
				}
				return UiResources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return UiResources.resourceCulture;
			}
			set
			{
				UiResources.resourceCulture = value;
			}
		}

		internal static string WatchListTitle
		{
			get
			{
				return UiResources.ResourceManager.GetString("WatchListTitle", UiResources.resourceCulture);
			}
		}
	}
}
