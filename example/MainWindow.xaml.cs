namespace WOP.Example
{
    using System.Windows;

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        private void OnCountNotes(object sender, RoutedEventArgs e)
        {
            // The view-model side: the same windows, asked for by key.
            int count = WindowsOperationManager.Default.GetCount("Note");
            MessageBox.Show(this, count + " note(s) open.");
        }
    }
}
