using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace MileBex.Tests
{
    /// <summary>
    /// WPF does not load here, but a few of the program's classes that the tests reach name WPF
    /// types: the GP teach-in parser creates a converter (IValueConverter), RecomInfo overrides a
    /// Brush property, the connections bar keeps a Visibility, the GP view model a log view
    /// (ICollectionView). In-memory PresentationFramework, PresentationCore and WindowsBase
    /// assemblies hold only those types, empty but for the collection view's members that the
    /// model calls; they are handed out when the real ones are not found, before any test runs.
    /// </summary>
    internal static class WpfStandIn
    {
        [ModuleInitializer]
        internal static void Install()
        {
            var framework = Build("PresentationFramework", module =>
            {
                var converter = module.DefineType("System.Windows.Data.IValueConverter",
                    TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                foreach (var name in new[] { "Convert", "ConvertBack" })
                    converter.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                        typeof(object), new[] { typeof(object), typeof(Type), typeof(object), typeof(CultureInfo) });
                converter.CreateType();
            });
            var core = Build("PresentationCore", module =>
            {
                module.DefineType("System.Windows.Media.Brush", TypeAttributes.Public | TypeAttributes.Abstract).CreateType();
                module.DefineEnum("System.Windows.Visibility", TypeAttributes.Public, typeof(int)).CreateType();
            });
            var windowsBase = Build("WindowsBase", module =>
            {
                var view = module.DefineType("System.ComponentModel.ICollectionView",
                    TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract, null, new[] { typeof(System.Collections.IEnumerable) });
                foreach (var name in new[] { "MoveCurrentToLast", "MoveCurrentToPrevious", "MoveCurrentToNext", "get_CurrentItem" })
                    view.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                        name.StartsWith("get_") ? typeof(object) : typeof(bool), Type.EmptyTypes);
                view.CreateType();
            });
            AssemblyLoadContext.Default.Resolving += (context, name) =>
                name.Name == "PresentationFramework" ? framework.Value : name.Name == "PresentationCore" ? core.Value
                : name.Name == "WindowsBase" ? windowsBase.Value : null;
        }

        private static Lazy<Assembly> Build(string name, Action<ModuleBuilder> defineTypes)
        {
            var assembly = new PersistedAssemblyBuilder(new AssemblyName(name + ", Version=10.0.0.0"), typeof(object).Assembly);
            defineTypes(assembly.DefineDynamicModule(name));
            var image = new MemoryStream();
            assembly.Save(image);
            image.Position = 0;
            // Loaded in a context of its own: the framework's WindowsBase facade already holds
            // that name in the default one.
            return new Lazy<Assembly>(() => new AssemblyLoadContext(name).LoadFromStream(image));
        }
    }
}
