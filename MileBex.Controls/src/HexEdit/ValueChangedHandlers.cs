using System;
using System.ComponentModel;
using System.Windows;

namespace MileBex.Controls.HexEdit
{
    /// <summary>
    /// Value-changed handlers on an element's own properties, kept only while it is loaded: the
    /// property descriptor holds its handlers, and the element with them, so a handler is removed
    /// when the element unloads and added again when it loads.
    /// </summary>
    internal static class ValueChangedHandlers
    {
        public static void AddWhileLoaded(FrameworkElement element, DependencyProperty property, EventHandler handler)
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(property, property.OwnerType);
            bool added = true;
            descriptor.AddValueChanged(element, handler);
            element.Unloaded += delegate
            {
                if (added) descriptor.RemoveValueChanged(element, handler);
                added = false;
            };
            element.Loaded += delegate
            {
                if (!added) descriptor.AddValueChanged(element, handler);
                added = true;
            };
        }
    }
}
