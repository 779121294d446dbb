/*
 * Code-behind for an inbox panel that binds to itself and keeps its details pane in step with the
 * shared message collection: any change queues a UI-thread check that clears the pane once its
 * message is gone. Delete-all runs on a thread-pool thread; a hyperlink click shows that message
 * and passes it, with the selection, to ReadMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;

using VelneTra.Controllers;
using VelneTra.Model;
using VelneTra;

namespace VelneTra.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for MainWindowView_Inbox.xaml
    /// </summary>
    public sealed partial class MainWindowView_Inbox : UserControl
    {
        public MainWindowView_Inbox()
        {
            InitializeComponent();
            DataContext = this;
            MessageCenter.Instance.Messages.CollectionChanged += OnMessagesChanged;
        }

        private void OnMessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The collection may change on any thread, so the check is queued to the dispatcher,
            // the thread that owns Details.
            Dispatcher.BeginInvoke(new Action(HideRemovedMessage));
        }

        private void HideRemovedMessage()
        {
            // An empty pane casts to null, which is not found, so the pane is simply cleared
            // again.
            lock (MessageCenter.Instance.Messages)
                if (!MessageCenter.Instance.Messages.Contains(Details.DataContext as Message))
                    Details.DataContext = null;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                MainWindowController.Instance.DeleteAllMessagesAsync();
            });
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ListViewItem item = VisualAncestorFinder.FindAncestor<ListViewItem>((Hyperlink)sender, true);
            Message message = item.DataContext as Message;
            Details.DataContext = message;

            MainWindowController mw = MainWindowController.Instance;

            List<Message> selMessages = _mailListView.SelectedItems.Cast<Message>().ToList();

            selMessages.Add(message);

            mw.ReadMessage(selMessages, true);
        }
    }
}
