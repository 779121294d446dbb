/*
 * Starts the app only after the licence lookup succeeds; otherwise it shows a stop message and
 * exits with code 1. After that it enables cross-thread binding on the shared collections,
 * prepares skins, and builds the main window with its controller and data context.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using VelneTra.Behaviours;
using VelneTra.Controllers;
using VelneTra.Model;
using Sentinels;

namespace VelneTra
{
    public partial class App : Application
    {
        public static void SetSkin(object skin)
        {
            Current.Resources.MergedDictionaries.Clear();
            // Clearing first drops every merged dictionary, so a skin named "DefaultSkin" leaves
            // only that folder's Skin.xaml merged.
            Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/VelneTra;component/VelneTra/" + skin + "/Skin.xaml", UriKind.Relative) });
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            bool licensed;
            try
            {
                licensed = ParameterLookup.TryFetchParameter(ConfigurationManager.AppSettings["ClientKey"], ClientInfo.GetClientId(), out string key);
            }
            catch (WebException)
            {
                // Only a network failure counts as unlicensed here; any other exception from the
                // lookup escapes the startup handler.
                licensed = false;
            }
            if (!licensed)
            {
                MessageBox.Show("VelneTra could not confirm its licence and will close.", "VelneTra", MessageBoxButton.OK, MessageBoxImage.Stop);
                Shutdown(1);
                return;
            }
            UserDataContext data = UserDataContext.Instance;
            // Each collection is its own lock object, so code that changes one off the UI thread
            // must lock that same instance, as the sign-out handler does.
            foreach (IEnumerable list in new IEnumerable[] { data.StatusMessages, data.HomePageItems, data.MainTracks, data.CurrentUser.Friends, Setting.Instance().FacebookFriendList, MessageCenter.Instance.Messages })
                BindingOperations.EnableCollectionSynchronization(list, list);
            RuntimeHelpers.RunClassConstructor(typeof(HyperlinkDrag).TypeHandle);
            SkinManager.Initialize();
            MainWindow window = new MainWindow();
            new MainWindowController(window);
            window.DataContext = data;
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
        }
    }
}
