/*
 * Code-behind for the edit window; its constructor builds the window from its markup.
 */
namespace WOP.Example
{
    using System.Windows;

    public partial class EditWindow : Window
    {
        public EditWindow()
        {
            this.InitializeComponent();
        }
    }
}
