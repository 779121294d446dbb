/*
 * Builds the controller behind the main window and does all its startup work in one constructor.
 * It wires the window, user data, audio player and track view. It then works out from the stored
 * credentials, the request client's last status and saved settings whether to show a login dialog,
 * and starts the session. After that it hooks window, setting and reconnect events, sets up a
 * grouped home page view and registers every command with its can-execute and execute handlers.
 * Last, it schedules background jobs, forwards any activation or command-line argument, and raises
 * the process priority.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using VelneTra.Commands;
using VelneTra.Common;
using VelneTra.DefaultSkin.Dialogs;
using VelneTra.Model;
using VelneTra.UI;
using Sentinels;
using AppCommands = VelneTra.Commands.Commands;

namespace VelneTra.Controllers
{
    public sealed partial class MainWindowController : CommandSink
    {
        #region Consts and member vars ---

        /// <summary>
        /// Starts true, so the controller counts as active before the window raises its first
        /// Activated or Deactivated event.
        /// </summary>
        private        bool                 isActive = true;
        internal       TimeSpan             PlaybackPosition = default(TimeSpan);

        internal List<Track> Tracks                              = new List<Track>();
        /// <summary>
        /// Each key can hold several handlers. The reverse map below gives each handler one label.
        /// </summary>
        private  Dictionary<string, List<CommandEventHandler>>
                             entriesByKey                         = new Dictionary<string, List<CommandEventHandler>>();
        private  Dictionary<CommandEventHandler, string>
                             labelsByEntry                        = new Dictionary<CommandEventHandler, string>();

        #endregion

        public MainWindowController( MainWindow window )
        {
            mMainWindow          = window;
            mWindowInteropHelper = new WindowInteropHelper( mMainWindow );
            SkinManager.Initialize();
            // The controller serves as its own view model.
            mMainWindowViewModel = this;
            dataSource           = UserDataContext.Instance;
            ControllerRegistry.Register( this );
            mPlayer              = AudioPlayer.Create( AudioDevice.GetDefault() );
            // This is null if the default view of the main tracks is not a ListCollectionView.
            MainTracksCollectionView = CollectionViewSource.GetDefaultView( dataSource.MainTracks )
                                           as ListCollectionView;

            HookUp();

            // bLoginOK decides whether the login dialog runs at all. bShowLogin and sLoginMessage
            // are passed to it.
            bool                bLoginOK            = false;
            bool                bShowLogin          = false;
            string              sLoginMessage       = null;

            if ( dataSource.CurrentUser.Credentials != null )
            {
                try
                {
                    // Only a thrown exception leads into the branches below. If this call
                    // succeeds, bLoginOK stays false and the login dialog is skipped.
                    RequestClient.GetInstance( false );
                }
                catch( Exception )
                {
                    if ( dataSource.CurrentUser.AccountLevel == UserAccountLevel.Premium && RequestClient.LastStatus == -1 )
                    {
                        // A missing setting keeps MaxValue, which the check below treats as having
                        // no failure on record. If the setting exists but does not parse, TryParse
                        // sets MinValue, which is in the past and so does satisfy the check.
                        DateTime dtLastSubmitFail       = DateTime.MaxValue;
                        if ( Setting.Instance().Contains( ResourceStrings.Lookup( 704 ) ) )
                            DateTime.TryParse( Setting.Instance().Get( ResourceStrings.Lookup( 704 ) ) as string, out dtLastSubmitFail );
                        DateTime dtLastCaughtExceptionDateTime = DateTime.MinValue;
                        if ( Setting.Instance().Contains( ResourceStrings.Lookup( 14803 ) ) )
                            DateTime.TryParse( Setting.Instance().Get( ResourceStrings.Lookup( 14803 ) ) as string, out dtLastCaughtExceptionDateTime );
                        // Any one of three things sends the user to the login dialog: a recorded
                        // failure time in the past, the flag setting already present, or a
                        // caught-exception time still in the future.
                        if ( ( dtLastSubmitFail < DateTime.Now && dtLastSubmitFail != DateTime.MaxValue ) ||
                                ( Setting.Instance().Contains( ResourceStrings.Lookup( 14849 ) ) ||
                                  DateTime.Now < dtLastCaughtExceptionDateTime ) )
                        {
                            if ( dtLastSubmitFail < DateTime.Now )
                            {
                                dataSource.Log( ResourceStrings.Lookup( 61960 ) + dtLastSubmitFail.ToString() );
                            }
                            if ( DateTime.Now < dtLastCaughtExceptionDateTime )
                            {
                                dataSource.Log( ResourceStrings.Lookup( 62073 ) + dtLastCaughtExceptionDateTime.ToString() );
                            }
                            if ( Setting.Instance().Contains( ResourceStrings.Lookup( 14849 ) ) )
                            {
                                dataSource.Log( ResourceStrings.Lookup( 62192 ) );
                            }
                            bLoginOK      = true;
                            bShowLogin    = true;
                            sLoginMessage = GlobalRes.GetString( ResourceStrings.Lookup( 29020 ), null );
                            // Storing the flag makes every later premium start that fails with
                            // status -1 take this branch, because Contains stays true.
                            Setting.Instance().Set( ResourceStrings.Lookup( 14849 ), true );
                            Setting.Instance().Save();
                        }
                        if ( !bLoginOK )
                        {
                            // Reached when none of the conditions hold. bLoginOK stays false, so
                            // no dialog is shown.
                            dataSource.SetOfflineMode( false );
                        }
                    }
                    else
                    {
                        // The dialog opens visibly only for status -1. Status 464 also drops the
                        // current session first.
                        bShowLogin = RequestClient.LastStatus == -1;
                        if ( RequestClient.LastStatus == 464 )
                        {
                            dataSource.SetSession( null );
                        }
                        dataSource.Log( ResourceStrings.Lookup( 62251 ) );
                        bLoginOK = true;
                    }
                }
            }
            else
            {
                // With no stored credentials the dialog still runs, with bShowLogin false and no
                // message.
                dataSource.Log( ResourceStrings.Lookup( 62308 ) );
                bLoginOK = true;
            }

            if ( bLoginOK )
            {
                dataSource.Log( ResourceStrings.Lookup( 62329 ) );

                // ShowDialog returns a nullable bool. Only an explicit true shuts the data context
                // down and ends the process. False or null lets startup continue.
                if ( new LoginDialog( bShowLogin, sLoginMessage, false ).ShowDialog() == true )
                {
                    dataSource.Log( ResourceStrings.Lookup( 62370 ) );
                    dataSource.Shutdown();
                    Environment.Exit( 0 );
                }
                UserDataContext.Instance.Log( ResourceStrings.Lookup( 62427 ) );
            }
            UserDataContext.Instance.Log( ResourceStrings.Lookup( 62446 ) );
            StartSession();

            mMainWindow.AddHandler( Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler( OpenHyperlink ) );

            mMainWindow.Activated   += new EventHandler( OnMainWindowActivated );
            mMainWindow.Deactivated += new EventHandler( OnMainWindowDeactivated );
            
            Setting.Instance().PropertyChanged += new PropertyChangedEventHandler( OnUserChanged );
            RequestClient.Reconnected += new Action( OnReconnected );

            mHomePageCollectionView = CollectionViewSource.GetDefaultView( dataSource.HomePageItems )
                                               as ListCollectionView;
            // This assumes HomePageItems already holds at least one item. Otherwise the indexer
            // throws before the view is configured.
            dataSource.HomePageItems[0].Content = HomePageDataContext.CreateAdvertisement();
            var         hpGrouping = new PropertyGroupDescription( ResourceStrings.Lookup( 62487 ) );
            
            mHomePageCollectionView.GroupDescriptions.Add( hpGrouping );
            mHomePageCollectionView.CurrentChanged += new EventHandler( OnHomePageCurrentChanged );
            // Position -1 leaves no home page item selected. Because the CurrentChanged handler is
            // attached first, it sees this move.
            mHomePageCollectionView.MoveCurrentToPosition( -1 );
            dataSource.Log( ResourceStrings.Lookup( 62496 ) );
            FilloutHomePageFromCache();
            dataSource.Log( ResourceStrings.Lookup( 62547 ) );

            // Each call pairs a command with its can-execute check and handler. Some handlers,
            // such as HandleCommand, HandleFriendMenuClick and AddTrackCollection, are named for
            // more than one purpose, so changing one may affect other callers.
            RegisterCommand( MediaCommands.TogglePlayPause, CanTogglePlayPause, OnTogglePlayPause );
            RegisterCommand( MediaCommands.Play, CanPlay, OnPlay );
            RegisterCommand( MediaCommands.Pause, CanPause, OnPause );
            RegisterCommand( MediaCommands.Stop, CanStop, OnStop );
            RegisterCommand( MediaCommands.NextTrack, CanNextTrack, OnNextTrack );
            RegisterCommand( MediaCommands.PreviousTrack, CanPreviousTrack, OnPreviousTrack );
            RegisterCommand( MediaCommands.IncreaseVolume, CanIncreaseVolume, OnIncreaseVolume );
            RegisterCommand( MediaCommands.DecreaseVolume, CanDecreaseVolume, OnDecreaseVolume );
            RegisterCommand( MediaCommands.MuteVolume, CanMuteVolume, OnMuteVolume );
            RegisterCommand( MediaCommands.FastForward, CanFastForward, OnFastForward );
            RegisterCommand( MediaCommands.Rewind, CanRewind, OnRewind );
            RegisterCommand( AppCommands.HideMessageCommand, CanHideMessage, OnHideMessage );
            RegisterCommand( AppCommands.NewPlaylistCommand, CanNewPlaylist, OnNewPlaylist );
            RegisterCommand( AppCommands.NewSharedPlaylistCommand, CanNewSharedPlaylist, OnNewSharedPlaylist );
            RegisterCommand( AppCommands.ExitCommand, CanExit, OnExit );
            RegisterCommand( AppCommands.LogoutCommand, CanLogout, OnLogout );
            RegisterCommand( AppCommands.RenameCommand, CanRename, OnRename );
            RegisterCommand( AppCommands.OpenHyperlinkCommand, CanOpenHyperlink, OnOpenHyperlink );
            RegisterCommand( AppCommands.AddPlaylistCommand, CanAddPlaylist, AddTrackCollection );
            RegisterCommand( AppCommands.FacebookCommand, CanFacebook, HandleCommand );
            RegisterCommand( AppCommands.MoreLikeThisCommand, CanMoreLikeThis, OnMoreLikeThis );
            RegisterCommand( AppCommands.RandomAlbumCommand, CanRandomAlbum, OnRandomAlbum );
            RegisterCommand( AppCommands.GetURICommand, CanGetURI, OnGetURI );
            RegisterCommand( AppCommands.GetHttpLinkCommand, CanGetHttpLink, OnGetHttpLink );
            RegisterCommand( AppCommands.OpenHttpLinkCommand, CanOpenHttpLink, OnOpenHttpLink );
            RegisterCommand( AppCommands.AddToPlaylistCommand, CanAddToPlaylist, OnAddToPlaylist );
            RegisterCommand( AppCommands.PreferencesCommand, CanPreferences, OnPreferences );
            RegisterCommand( AppCommands.AddFavouritesCommand, CanAddFavourites, OnAddFavourites );
            RegisterCommand( AppCommands.SendMessageCommand, CanSendMessage, HandleFriendMenuClick );
            RegisterCommand( AppCommands.MarkAsReadCommand, CanMarkAsRead, OnMarkAsRead );
            RegisterCommand( AppCommands.MarkAsUnreadCommand, CanMarkAsUnread, OnMarkAsUnread );
            RegisterCommand( AppCommands.SendURICommand, CanSendURI, OnSendURI );
            
            // Initialize runs before any of the Run calls that follow.
            BackgroundThread.Initialize();
            BackgroundThread.Run( 0, new ThreadStart( PluginsUpdaterDownloader ) );
            BackgroundThread.Run( 0, new ThreadStart( PluginsUpdaterInstaller ) );
            BackgroundThread.Run( ThreadTiming.WebAccessDelay, new ThreadStart( GetGeneralServicesInfo ) );
            BackgroundThread.Run( 300, new ThreadStart( dataSource.HomePage.Update ) );

            // The advertisement address is formatted with this client's id.
            LoadAdvertisement( string.Format( ResourceStrings.Lookup( 62588 ), ClientInfo.GetClientId() ), null, true );
            BackgroundThread.Run( 3600, new ThreadStart( UpdateSpecialProgramsCategories ) );
            BackgroundThread.Run( 0, new ThreadStart( CleanupNavigationCacheDirectory ) );
            
            // A network-deployed start takes its argument only from the activation URI query.
            // Command-line arguments are read only when the application is not network deployed.
            if ( ApplicationDeployment.IsNetworkDeployed )
            {
                if ( ApplicationDeployment.CurrentDeployment.ActivationUri != null )
                {
                    string szQuery = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    // A null query becomes empty, so the IsNullOrEmpty check below skips it.
                    if ( szQuery == null )
                    {
                        szQuery = "";
                    }
                    else if ( szQuery.StartsWith( ResourceStrings.Lookup( 24066 ) ) )
                    {
                        // Only one leading character is removed. The rest of the query is passed
                        // on unchanged.
                        szQuery = szQuery.Substring( 1 );
                    }
                    if ( !string.IsNullOrEmpty( szQuery ) )
                    {
                        // Queries that contain this looked-up string are not forwarded. All others
                        // go to SendMusicMessage with false.
                        if ( !szQuery.Contains( ResourceStrings.Lookup( 24069 ) ) )
                        {
                            SendMusicMessage( szQuery, false );
                        }
                    }
                }
            }
            else if ( Environment.GetCommandLineArgs().Length > 1 )
            {
                // Index 0 is the executable path, so index 1 is the first user-supplied argument.
                // Any further arguments are ignored.
                string szParam = Environment.GetCommandLineArgs()[1];
                if ( !string.IsNullOrEmpty( szParam ) )
                {
                    if ( !szParam.Contains( ResourceStrings.Lookup( 24069 ) ) )
                    {
                        SendMusicMessage( szParam, false );
                    }
                }
            }

            Process oCurrProcess;
            try{
                // Any exception while raising the priority to AboveNormal is swallowed, so a
                // refused priority change does not stop the controller from being built.
                oCurrProcess = Process.GetCurrentProcess();
                oCurrProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
                }
            catch {};
        }
    }
}
