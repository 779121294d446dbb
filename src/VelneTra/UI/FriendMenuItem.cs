/*
 * Rebuilds its submenu from the current session's friend list each time the submenu opens. Each
 * friend becomes an entry that sends a message, with a separator and a refresh entry at the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Converters;
using VelneTra.Model;

namespace VelneTra.UI
{
    public sealed class FriendMenuItem : MenuItem
    {
        /// <summary>
        /// A single converter shared by every instance, created by the first constructor.
        /// </summary>
        static StaticResourceConverter converter;

        public FriendMenuItem()
        {
            if (converter == null)
                converter = new StaticResourceConverter();

            this.SubmenuOpened += delegate
                                {
                                    FillMenuItems();
                                };
            // This placeholder lets the submenu open, and FillMenuItems clears it then.
            Items.Add("");
        }
        private void FillMenuItems()
        {
            MenuItem item;

            this.Items.Clear();

            foreach (FacebookFriend friend in UserSession.Current.Friends)
            {

                item = new MenuItem();

                item.Header = friend.Name;
                item.DataContext = friend;
                item.Command = Commands.Commands.SendMessageCommand;
                // The command gets the menu item itself, whose DataContext holds the friend.
                item.CommandParameter = item;
                this.Items.Add(item);
                item.SetBinding(MenuItem.IconProperty, "Image");
                item.SetBinding(MenuItem.IsEnabledProperty, "IsOnline");
                // Visibility follows the session's IsLoggedIn state, not the friend's.
                item.SetBinding(MenuItem.VisibilityProperty, new System.Windows.Data.Binding("IsLoggedIn") { Converter = converter, ConverterParameter = "ConverterBooleanToVisibility", Source = UserSession.Current });

            }

            // The separator is added only if at least one friend was listed.
            if (this.Items.Count > 0)
                this.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = Common.GlobalRes.GetString("RefreshFriendlist", null);
            this.Items.Add(item);

            item.Click += delegate
            {
                // Entries are rebuilt only on the next SubmenuOpened.
                UserSession.Current.GetFriends(false);
            };
        }
    }
}
