/*
 * Code-behind for the offline progress bar control; it only loads its XAML and sets no data
 * context or event handlers itself.
 */
using System.Windows;
using System.Windows.Controls;

using VelneTra;
using VelneTra.Controllers;
using VelneTra.Model;

namespace VelneTra.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for MainWindowView_OfflineProgressBar.xaml
    /// </summary>
    public sealed partial class MainWindowView_OfflineProgressBar : UserControl
    {
        public MainWindowView_OfflineProgressBar()
        {
            InitializeComponent();
        }
    }
}
