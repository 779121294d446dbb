/*
 * Code-behind for a WPF user control that adds no behavior beyond loading its XAML layout.
 */
namespace VelneTra.DefaultSkin.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainWindowView_Advertisement.xaml
    /// </summary>
    public sealed partial class MainWindowView_Advertisement : UserControl
    {
        public MainWindowView_Advertisement()
        {
            // Without this call the XAML-declared content is never built.
            this.InitializeComponent();
        }
    }
}
