/*
 * Holds static values the whole process can read and write: a shell window reference and an
 * application title.
 */
using System.Windows;

namespace MileBex.Infrastructure
{
    public class AppGlobal
    {
        public static Window ShellWindow = null;
        public static string AppTitle = "";
    }
}
