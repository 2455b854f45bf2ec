/*
 * Abstracts a window that can be shown and closed, with content, owner, style and a Closed event.
 */
using System;
using System.Windows;

namespace MileBex.Infrastructure.Behaviors
{
    public interface IWindow
    {
        event EventHandler Closed;

        object Content { get;set; }

        Object Owner { get; set; }

        Style Style { get; set; }

        void Show();

        void Close();
    }
}
