// Stand-in for the Composite Application Library's module contracts (CAL is served by no registry).
using System;

namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>
    /// A part of the program that registers its services and views when initialized.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Names a module that must be initialized before the module it is put on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }
}
