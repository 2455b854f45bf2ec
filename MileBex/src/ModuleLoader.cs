using System;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Modularity;
using Unity;

namespace MileBex
{
    /// <summary>
    /// Initializes modules so that each module's ModuleDependency modules come first.
    /// A module is named by its class name.
    /// </summary>
    public static class ModuleLoader
    {
        /// <summary>
        /// Resolves and initializes each module once, its dependencies before it.
        /// </summary>
        public static void InitializeModules(IUnityContainer container, IEnumerable<Type> moduleTypes)
        {
            foreach (Type moduleType in GetInitializationOrder(moduleTypes))
            {
                ((IModule)container.Resolve(moduleType)).Initialize();
            }
        }

        /// <summary>
        /// The modules in the order they are initialized: each after the modules it depends on.
        /// </summary>
        public static List<Type> GetInitializationOrder(IEnumerable<Type> moduleTypes)
        {
            Dictionary<string, Type> byName = new Dictionary<string, Type>();
            foreach (Type moduleType in moduleTypes)
            {
                byName[moduleType.Name] = moduleType;
            }

            List<Type> order = new List<Type>();
            foreach (Type moduleType in byName.Values)
            {
                AddInOrder(moduleType, byName, order);
            }
            return order;
        }

        private static void AddInOrder(Type moduleType, Dictionary<string, Type> byName, List<Type> order)
        {
            if (order.Contains(moduleType))
            {
                return;
            }
            foreach (ModuleDependencyAttribute dependency in moduleType.GetCustomAttributes(typeof(ModuleDependencyAttribute), false))
            {
                AddInOrder(byName[dependency.ModuleName], byName, order);
            }
            order.Add(moduleType);
        }
    }
}
