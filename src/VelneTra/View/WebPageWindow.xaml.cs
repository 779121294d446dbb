using System;
using System.Windows;

namespace VelneTra
{
    public partial class WebPageWindow : Window
    {
        public WebPageWindow(string address)
        {
            InitializeComponent();
            Browser.Navigate(new Uri(address));
        }
    }
}

namespace VelneTra.View
{
    /// <summary>
    /// A page of the VelneTra web site, by its address relative to the service, opened with the user's session.
    /// </summary>
    public class WebDialogWindow : WebPageWindow
    {
        public WebDialogWindow(string url) : base(ServerSettings.BaseUrl + url + "&session=" + Model.UserSession.Current.Session)
        {
        }
    }
}
