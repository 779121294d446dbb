namespace VelneTra.DefaultSkin.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>Interaction logic for MainWindowView_Message.xaml</summary>
    public sealed partial class MainWindowView_Message : UserControl
    {
        /// <summary>Initializes a new instance of the MainWindowView_Message class.</summary>
        public MainWindowView_Message()
        {
            this.InitializeComponent();
        }
    }
}
