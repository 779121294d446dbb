/*
 * Checks friends, profiles and messages against the service, logged in as demo by ServiceTest.
 * Some tests change the service state directly through RequestClient and then reload through the
 * model classes. The message test reaches the private SendMessageClosure by reflection and sends
 * as demo. It then swaps in an anna session and a new client before reading her inbox.
 */
using System;
using System.Linq;
using System.Reflection;
using VelneTra.Controllers;
using VelneTra.Model;
using Xunit;

namespace VelneTra.Tests
{
    public class FriendMessageTests : ServiceTest
    {
        [Fact]
        public void FriendsLoadFromService()
        {
            UserSession.Current.GetFriends(false);
            // The same friends, in the service's order, must also be stored in the settings'
            // friend list.
            Assert.Equal(new[] { "velnetra:user:2", "velnetra:user:4", "velnetra:user:21" }, UserSession.Current.Friends.Select(f => f.uri));
            Assert.Equal(UserSession.Current.Friends, Setting.Instance().FacebookFriendList);
        }

        [Fact]
        public void CustomUrlBecomesFriendAndSavedOrderIsApplied()
        {
            // A friend made from a custom Facebook URL gets an Id starting with 0. Searching by
            // its uri and fbURL makes the service add the matching user to demo's friends.
            FacebookFriend tom = FacebookFriend.FromCustomURL("http://facebook.com/100003", true);
            Assert.StartsWith("0", tom.Id);
            RequestClient client = RequestClient.GetInstance(false);
            client.Send(URLs.Default.FacebookFriendSearchURL, new RequestFields { { "uri", tom.uri }, { "fbURL", tom.fbURL } }, null);
            // The saved order is a comma list of user ids, with Tom Kale as user 3. GetFriends
            // must apply it to the stored friend list.
            client.Send(URLs.Default.FacebookFeedSaveStatusURL, new RequestFields { { "status", "3,21,4,2" } }, null);
            UserSession.Current.GetFriends(false);
            Assert.Equal(new[] { "Tom Kale", "Max Vogt", "Lena Roth", "Anna Berg" }, Setting.Instance().FacebookFriendList.Select(f => f.Name));
        }

        [Fact]
        public void MessageSentToFriendReachesTheirInboxWithItsLink()
        {
            Type closure = typeof(MainWindowController).GetNestedType("SendMessageClosure", BindingFlags.NonPublic);
            object message = Activator.CreateInstance(closure);
            // The to field is a Facebook id; the service's messages/send also matches it against
            // user ids and login names.
            closure.GetField("Fields").SetValue(message, new RequestFields { { "to", "100002" }, { "title", "Listen" }, { "body", "velnetra:item:15" }, { "link", "velnetra:item:15" } });
            closure.GetMethod("Send").Invoke(message, new object[] { null });
            // Anna's inbox is read with a new UserSession and a new client instance, the same
            // steps ServiceTest takes for demo.
            UserSession.Current = new UserSession { Login = "anna", Credentials = "anna" };
            RequestClient.GetInstance(true);
            MessageCenter anna = new MessageCenter();
            anna.Load();
            Message received = anna.Messages.Single(m => m.Title == "Listen");
            // The service stores the sender's login name, so the message from demo shows demo.
            Assert.Equal("demo", received.Sender);
            Assert.Equal("velnetra:item:15", received.Link);
        }

        [Fact]
        public void FriendStringParsesAndUnknownProfileAddsNobody()
        {
            FacebookFriend friend = FacebookFriend.GetFriendFromFriendString("3|Tom Kale|velnetra:user:3|http://facebook.com/100003|true|100003", true);
            Assert.Equal("Tom Kale", friend.Name);
            Assert.True(friend.IsOnline);
            // A string without the pipe fields must give null rather than throw. An unknown
            // profile must give an empty answer rather than an error status.
            Assert.Null(FacebookFriend.GetFriendFromFriendString("nobody", true));
            Assert.Equal("", RequestClient.GetInstance(false).Send(VelneTra.Utils.Constants.GET_PROFILE, new RequestFields { { VelneTra.Utils.Constants.TYPE_USER_PROFILE_VALUE, "nobody" } }, null));
        }

        [Fact]
        public void MessagesMarkAndDeleteAtService()
        {
            MessageCenter center = new MessageCenter();
            center.Load();
            // Demo's inbox starts with four messages. Listing the same message twice in one Mark
            // call must still leave it read after a reload, and marking false must clear the flag
            // at the service.
            Assert.Equal(4, center.Messages.Count);
            Message unread = center.Messages.First(m => !m.Read);
            center.Mark(new[] { unread, unread }, true);
            center.Load();
            Assert.True(center.Messages.Single(m => m.MessageID == unread.MessageID).Read);
            center.Mark(center.Messages.Take(1), false);
            center.Load();
            Assert.False(center.Messages[0].Read);
            // The system message is added just before DeleteAll, so the first empty check also
            // covers it; the reload shows the service deleted the stored messages too.
            center.AddSystemMessage("offline", null, true);
            center.DeleteAll();
            Assert.Empty(center.Messages);
            center.Load();
            Assert.Empty(center.Messages);
        }
    }
}
