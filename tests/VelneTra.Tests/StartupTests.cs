/*
 * Tests startup behaviour: refusal of a licence parameter, background work queued before
 * initialization, setting change notifications, sign-in and session handling in RequestClient, and
 * the status it records on failure. The tests read and change process-wide state through
 * UserSession.Current, Setting.Instance() and RequestClient's static LastStatus and Reconnected
 * members, and some call StartService and StopService partway through.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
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
            // A refused lookup must both return false and leave the out value null.
            Assert.False(ParameterLookup.TryFetchParameter("result1", ClientInfo.GetClientId(), out string key));
            Assert.Null(key);
        }

        [Fact]
        public void WorkQueuedBeforeInitializeRuns()
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The work is queued before Initialize is called; the 5000 ms wait checks that work
            // queued that early still runs afterwards.
            BackgroundThread.Run(0, done.Set);
            BackgroundThread.Initialize();
            Assert.True(done.Wait(5000));
        }

        [Fact]
        public void UnchangedSettingRaisesNoChange()
        {
            List<string> changed = new List<string>();
            Setting.Instance().Set(nameof(SoundOutputDriver), SoundOutputDriver.WaveOut);
            // Subscribing after the first Set keeps any event from that Set out of the list.
            Setting.Instance().PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Setting the enum's name as a string, when the enum value is already stored, must
            // raise nothing, so Set treats the two forms as equal.
            Setting.Instance().Set(nameof(SoundOutputDriver), nameof(SoundOutputDriver.WaveOut));
            Assert.Empty(changed);
            Setting.Instance().Set(nameof(SoundOutputDriver), SoundOutputDriver.DirectSound);
            // A real change raises exactly one event, named after the setting.
            Assert.Equal(new[] { nameof(SoundOutputDriver) }, changed);
        }

        [Fact]
        public void SignInWithSavedCredentials()
        {
            // Passing true makes GetInstance sign in with the saved credentials before the session
            // state is checked.
            RequestClient.GetInstance(true);
            Assert.Equal(UserAccountLevel.Premium, UserSession.Current.AccountLevel);
            Assert.True(UserSession.Current.IsOnline);
            Assert.NotNull(UserSession.Current.Session);
        }

        [Fact]
        public void OnlyTheRefusedSessionIsDropped()
        {
            // A send carrying an explicit session "old" fails, but the current session is kept.
            Assert.Throws<WebException>(() => RequestClient.GetInstance(false).Send("messages", new RequestFields { { "session", "old" } }, null));
            Assert.NotNull(UserSession.Current.Session);
            // Restarting the service from the data folder under the test output directory makes
            // the next send without an explicit session fail with status 464.
            StartService(System.IO.Path.Combine(AppContext.BaseDirectory, "data"));
            Assert.Throws<WebException>(() => RequestClient.GetInstance(false).Send("messages", new RequestFields(), null));
            Assert.Equal(464, RequestClient.LastStatus);
            // After that refusal of the session the client itself used, the current session is
            // cleared.
            Assert.Null(UserSession.Current.Session);
        }

        [Fact]
        public void SignInErrorsSetLastStatus()
        {
            UserSession.Current.Credentials = "wrong";
            // Wrong credentials make sign-in throw and record status 464.
            Assert.Throws<WebException>(() => RequestClient.GetInstance(true));
            Assert.Equal(464, RequestClient.LastStatus);
            StopService();
            Assert.Throws<WebException>(() => RequestClient.GetInstance(true));
            // With the service stopped, sign-in still throws, LastStatus becomes -1 and the
            // session goes offline.
            Assert.Equal(-1, RequestClient.LastStatus);
            Assert.False(UserSession.Current.IsOnline);
        }

        [Fact]
        public void RequestThatReachesTheServiceGoesOnline()
        {
            int reconnected = 0;
            RequestClient.Reconnected += () => reconnected++;
            UserSession.Current.IsOnline = false;
            // A send that succeeds while the session is offline must set it online and raise
            // Reconnected exactly once.
            RequestClient.GetInstance(false).Send("messages", new RequestFields(), null);
            Assert.True(UserSession.Current.IsOnline);
            Assert.Equal(1, reconnected);
        }
    }
}
