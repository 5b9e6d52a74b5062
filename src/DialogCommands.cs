/*
 * Declares six routed commands owned by DialogCommands, each created once in the static
 * constructor. OpenWindowsBehavior binds them: Show and ShowDialog take a definition key, the
 * Close variants close by key, index or position or close their own window, and Post reports a
 * window's data context.
 */
using System.Windows.Input;

namespace WOP
{
    public static class DialogCommands
    {
        public static ICommand ShowDialog { get; private set; }
        public static ICommand Show { get; private set; }
        public static ICommand Close { get; private set; }
        public static ICommand CloseTrue { get; private set; }
        public static ICommand CloseFalse { get; private set; }
        public static ICommand Post { get; private set; }
        static DialogCommands()
        {
            Show = new RoutedCommand("Show", typeof(DialogCommands));
            Close = new RoutedCommand("Close", typeof(DialogCommands));
            CloseTrue = new RoutedCommand("CloseTrue", typeof(DialogCommands));
            CloseFalse = new RoutedCommand("CloseFalse", typeof(DialogCommands));
            ShowDialog = new RoutedCommand("ShowDialog", typeof(DialogCommands));
            Post = new RoutedCommand("Post", typeof(DialogCommands));
        }
    }
}
