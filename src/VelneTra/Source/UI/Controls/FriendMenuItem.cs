using System;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Converters;
using VelneTra.Model;

namespace VelneTra.UI
{
    public sealed class FriendMenuItem : MenuItem
    {
        static StaticResourceConverter converter;

        public FriendMenuItem()
        {
            if (converter == null)
                converter = new StaticResourceConverter();

            this.Loaded += delegate
                                {
                                    FillMenuItems();
                                };
            Items.Add("");
        }
        private void FillMenuItems()
        {
            MenuItem item;

            this.Items.Clear();

            foreach (FacebookFriend friend in FacebookProvider.Current.FacebookFriends)
            {

                item = new MenuItem();

                item.Header = friend.Name;
                this.Items.Add(item);
                item.SetBinding(MenuItem.IconProperty, "Image");
                item.SetBinding(MenuItem.IsEnabledProperty, "IsOnline");
                item.SetBinding(MenuItem.VisibilityProperty, new System.Windows.Data.Binding("IsLoggedIn") { Converter = converter, ConverterParameter = "ConverterBooleanToVisibility", Source = FacebookProvider.Current });

            }

            if (this.Items.Count > 0)
                this.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = Messages.RefreshFriendlist;
            this.Items.Add(item);

            item.Click += delegate
            {
                FacebookProvider.Current.GetFriends(false);
            };
        }
    }
}
