using System;
using System.Net;
using Sentinels;
using VelneTra.Model;
using Xunit;

namespace VelneTra.Tests
{
    public class StartupTests : ServiceTest
    {
        [Fact]
        public void LicenceCheckRefuses()
        {
            Assert.False(ParameterLookup.TryFetchParameter("some-key", ClientInfo.GetClientId(), out string key));
            Assert.Null(key);
        }

        [Fact]
        public void SignInWithSavedCredentials()
        {
            RequestClient.GetInstance(true);
            Assert.Equal(UserAccountLevel.Premium, UserSession.Current.AccountLevel);
            Assert.True(UserSession.Current.IsOnline);
            Assert.NotNull(UserSession.Current.Session);
        }

        [Fact]
        public void RefusedSessionIsDropped()
        {
            StartService(System.IO.Path.Combine(AppContext.BaseDirectory, "data"));
            Assert.Throws<WebException>(() => RequestClient.GetInstance(false).Send("messages", new DialogOwner(), null));
            Assert.Equal(464, RequestClient.LastStatus);
            Assert.Null(UserSession.Current.Session);
        }

        [Fact]
        public void SignInErrorsSetLastStatus()
        {
            UserSession.Current.Credentials = "wrong";
            Assert.Throws<WebException>(() => RequestClient.GetInstance(true));
            Assert.Equal(464, RequestClient.LastStatus);
            StopService();
            Assert.Throws<WebException>(() => RequestClient.GetInstance(true));
            Assert.Equal(-1, RequestClient.LastStatus);
        }
    }
}
