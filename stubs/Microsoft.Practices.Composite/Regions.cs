// Stand-in for the Composite Application Library's regions (CAL is served by no registry).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Practices.Composite.Regions
{
    /// <summary>
    /// Places views into the named regions of the shell.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// Shows the view the delegate makes in the named region, at once if the region is hosted, else when it is.
        /// </summary>
        void AddViewToRegion(string regionName, Func<object> getContentDelegate);
    }

    /// <summary>
    /// The RegisterViewWithRegion call modules make on the region manager.
    /// </summary>
    public static class RegionManagerExtensions
    {
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object> getContentDelegate)
        {
            regionManager.AddViewToRegion(regionName, getContentDelegate);
            return regionManager;
        }
    }
}

namespace Microsoft.Practices.Composite.Presentation.Regions
{
    using Microsoft.Practices.Composite.Regions;

    /// <summary>
    /// Keeps the region hosts the shell names through the RegionName attached property and puts
    /// the registered views into them: an ItemsControl gets every view, a ContentControl the last.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        private static readonly Dictionary<string, object> hosts = new Dictionary<string, object>();
        private static readonly Dictionary<string, List<Func<object>>> waiting = new Dictionary<string, List<Func<object>>>();

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameAttachedProperty.Property, regionName);
        }

        /// <summary>
        /// Holds the attached property apart, so a region manager is made without loading WPF.
        /// </summary>
        private static class RegionNameAttachedProperty
        {
            public static readonly DependencyProperty Property = DependencyProperty.RegisterAttached(
                "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));
        }

        public void AddViewToRegion(string regionName, Func<object> getContentDelegate)
        {
            object host;
            if (hosts.TryGetValue(regionName, out host))
            {
                AddView(host, getContentDelegate());
                return;
            }
            List<Func<object>> list;
            if (!waiting.TryGetValue(regionName, out list))
            {
                list = new List<Func<object>>();
                waiting[regionName] = list;
            }
            list.Add(getContentDelegate);
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            string regionName = (string)e.NewValue;
            hosts[regionName] = host;
            List<Func<object>> list;
            if (waiting.TryGetValue(regionName, out list))
            {
                waiting.Remove(regionName);
                foreach (Func<object> getContentDelegate in list)
                {
                    AddView(host, getContentDelegate());
                }
            }
        }

        private static void AddView(object host, object view)
        {
            ItemsControl items = host as ItemsControl;
            if (items != null)
            {
                items.Items.Add(view);
            }
            else
            {
                ((ContentControl)host).Content = view;
            }
        }
    }
}
