/*
 * Signs the user in by creating a session, asking RequestClient for an instance with true, and on
 * success saving the credentials and passing the session to UserDataContext. Signing in and
 * choosing offline both close the dialog with DialogResult false, and only quitting gives true.
 */
using System;
using System.Windows;
using VelneTra.Model;

namespace VelneTra.DefaultSkin.Dialogs
{
    /// <summary>
    /// The sign-in; its result is true when the user quits instead.
    /// </summary>
    public partial class LoginDialog : Window
    {
        public LoginDialog(bool offerOffline, string message, bool signInAtOnce)
        {
            InitializeComponent();
            Message.Text = message ?? "";
            User.Text = Setting.Instance().Get("User") as string ?? "";
            Offline.Visibility = offerOffline ? Visibility.Visible : Visibility.Collapsed;
            // With signInAtOnce, sign-in runs as soon as the window loads, using the remembered
            // user name and whatever the password box then holds.
            if (signInAtOnce)
                Loaded += OnSignIn;
        }

        private void OnSignIn(object sender, RoutedEventArgs e)
        {
            UserSession.Current = new UserSession { Login = User.Text, Credentials = Password.Password };
            try
            {
                RequestClient.GetInstance(true);
            }
            catch (Exception)
            {
                // A LastStatus of -1 is reported as an unreachable service, and any other failure
                // as wrong credentials. The dialog stays open so the user can retry.
                Message.Text = RequestClient.LastStatus == -1 ? "The VelneTra service cannot be reached." : "The user name or password is wrong.";
                return;
            }
            Setting.Instance().Set("User", User.Text);
            Setting.Instance().Set("Password", Password.Password);
            UserDataContext.Instance.SetSession(UserSession.Current.Session);
            DialogResult = false;
        }

        private void OnOffline(object sender, RoutedEventArgs e)
        {
            UserDataContext.Instance.SetOfflineMode(false);
            DialogResult = false;
        }

        private void OnQuit(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
