using System.Windows;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// Message box shown over its owner window.
    /// </summary>
    static class MessageBoxEx
    {
        internal static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
