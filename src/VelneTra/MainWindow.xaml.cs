using System.Windows;
using System.Windows.Controls;
using VelneTra.Controllers;
using VelneTra.Model;

namespace VelneTra
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void OnLeftPanelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainWindowController.Instance.SelectLeftPanelItem(LeftPanelMenu.SelectedItem as LeftPanelDataItem);
        }
    }
}
