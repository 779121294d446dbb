using System.Linq;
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
            FacebookFriend anna = Assert.Single(UserSession.Current.Friends);
            Assert.Equal("velnetra:user:2", anna.uri);
            Assert.Same(anna, Assert.Single(Setting.Instance().FacebookRejectList));
        }

        [Fact]
        public void CustomUrlBecomesFriendAndOrderIsSaved()
        {
            FacebookFriend tom = FacebookFriend.FromCustomURL("http://facebook.com/100003", true);
            Assert.StartsWith("0", tom.Id);
            RequestClient client = RequestClient.GetInstance(false);
            client.Send(URLs.Default.FacebookFriendSearchURL, new DialogOwner { { "uri", tom.uri }, { "fbURL", tom.fbURL } }, null);
            UserSession.Current.GetFriends(false);
            Assert.Contains(Setting.Instance().FacebookRejectList, f => f.Name == "Tom Kale");
            client.Send(URLs.Default.FacebookFeedSaveStatusURL, new DialogOwner { { "status", "32" } }, null);
            Assert.Equal("32", client.Send(URLs.Default.FacebookFeedSaveStatusURL, new DialogOwner(), null));
        }

        [Fact]
        public void FriendStringParsesAndUnknownProfileAddsNobody()
        {
            FacebookFriend friend = FacebookFriend.GetFriendFromFriendString("3|Tom Kale|velnetra:user:3|http://facebook.com/100003|true|100003", true);
            Assert.Equal("Tom Kale", friend.Name);
            Assert.True(friend.IsOnline);
            Assert.Null(FacebookFriend.GetFriendFromFriendString("nobody", true));
            Assert.Equal("", RequestClient.GetInstance(false).Send(VelneTra.Utils.Constants.GET_SPYGLASS, new DialogOwner { { VelneTra.Utils.Constants.TYPE_USER_PROFILE_VALUE, "nobody" } }, null));
        }

        [Fact]
        public void MessagesMarkAndDeleteAtService()
        {
            MessageCenter center = new MessageCenter();
            center.Load();
            Assert.Equal(4, center.Messages.Count);
            Message unread = center.Messages.First(m => !m.Read);
            center.Mark(new[] { unread, unread }, true);
            center.Load();
            Assert.True(center.Messages.Single(m => m.MessageID == unread.MessageID).Read);
            center.Mark(center.Messages.Take(1), false);
            center.Load();
            Assert.False(center.Messages[0].Read);
            center.AddSystemMessage("offline", null, true);
            center.DeleteAll();
            Assert.Empty(center.Messages);
            center.Load();
            Assert.Empty(center.Messages);
        }
    }
}
