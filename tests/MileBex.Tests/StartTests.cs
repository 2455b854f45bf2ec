using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Modularity;
using MileBex;
using Unity;
using Xunit;

namespace MileBex.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Shared by the nested modules, whose Initialize has no other way to report; each test
        /// clears it first, because it outlives a single test.
        /// </summary>
        private static readonly List<string> initialized = new List<string>();

        [ModuleDependency("BaseModule")]
        [ModuleDependency("MiddleModule")]
        private class TopModule : IModule
        {
            public void Initialize() { initialized.Add("TopModule"); }
        }

        [ModuleDependency("BaseModule")]
        private class MiddleModule : IModule
        {
            public void Initialize() { initialized.Add("MiddleModule"); }
        }

        private class BaseModule : IModule
        {
            public void Initialize() { initialized.Add("BaseModule"); }
        }

        [Fact]
        public void ModulesAreInitializedOnceInDependencyOrder()
        {
            initialized.Clear();
            // The types are passed in reverse dependency order, so the order asserted below can
            // only come from the ModuleDependency attributes.
            ModuleLoader.InitializeModules(new UnityContainer(), new[] { typeof(TopModule), typeof(MiddleModule), typeof(BaseModule) });
            // BaseModule appears once although two modules depend on it, so a shared dependency is
            // initialized only once.
            Assert.Equal(new[] { "BaseModule", "MiddleModule", "TopModule" }, initialized);
        }

        [Fact]
        public void TheProgramsModulesComeAfterTheirDependencies()
        {
            List<Type> order = ModuleLoader.GetInitializationOrder(Bootstrapper.Modules);
            Assert.Equal(Bootstrapper.Modules.Length, order.Count);
            // Every other module may depend on KernelModule, so it has to come first.
            Assert.Equal("KernelModule", order[0].Name);
            foreach (Type module in order)
            {
                foreach (ModuleDependencyAttribute dependency in module.GetCustomAttributes(typeof(ModuleDependencyAttribute), false))
                {
                    Assert.True(order.FindIndex(m => m.Name == dependency.ModuleName) < order.IndexOf(module));
                }
            }
        }
    }
}
