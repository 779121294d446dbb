/*
 * Exercises AudioPlayer and Player without sound hardware. Each AudioPlayer is built on an
 * AudioDevice whose factory returns a SilentOutput, which lets the test pull samples and raise the
 * end of playback. The constructor writes a 30-second mono 16-bit WAV at 8000 Hz to a temporary
 * file, and Dispose deletes it. Player.Current is shared across tests, so the test that depends on
 * its playlist clears it first.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using VelneTra.Model;
using Xunit;

namespace VelneTra.Tests
{
    public class PlaybackTests : IDisposable
    {
        // Like DirectSoundOut, it takes no volume other than 1; it hands on the samples it was given.
        sealed class SilentOutput : IWavePlayer
        {
            /// <summary>
            /// Set by Init; Level reads from it, so Level may only be called after the player has
            /// started a track.
            /// </summary>
            IWaveProvider source;
            public PlaybackState PlaybackState { get; private set; }
            /// <summary>
            /// Setting anything but 1 fails the test at that point; volume and mute can only show
            /// up as changed samples read through Level.
            /// </summary>
            public float Volume { get => 1f; set => Assert.Equal(1f, value); }
            public event EventHandler<StoppedEventArgs> PlaybackStopped;
            public void Init(IWaveProvider waveProvider) => source = waveProvider;
            /// <summary>
            /// Each call consumes one 16-bit sample from the provider, so successive calls see
            /// later samples.
            /// </summary>
            public short Level()
            {
                byte[] sample = new byte[2];
                source.Read(sample, 0, 2);
                return BitConverter.ToInt16(sample, 0);
            }
            public void Play() => PlaybackState = PlaybackState.Playing;
            public void Pause() => PlaybackState = PlaybackState.Paused;
            public void Stop() => PlaybackState = PlaybackState.Stopped;
            /// <summary>
            /// Raises PlaybackStopped on demand, standing in for the end of the data.
            /// </summary>
            public void End() => PlaybackStopped?.Invoke(this, new StoppedEventArgs());
            public void Dispose() { }
        }

        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
        readonly Track track;

        public PlaybackTests()
        {
            // Every byte is 0x20, so every sample is 0x2020 = 8224. 8000 samples a second × 2
            // bytes × 30 s gives 480000 bytes.
            using (WaveFileWriter writer = new WaveFileWriter(file, new WaveFormat(8000, 16, 1)))
                writer.Write(Enumerable.Repeat((byte)0x20, 8000 * 2 * 30).ToArray(), 0, 8000 * 2 * 30);
            track = new Track { Id = "1", Uri = new Uri(file) };
        }

        public void Dispose() => File.Delete(file);

        [Fact]
        public void PlayPauseSeekKeepPositionWithinTrack()
        {
            // Seeking past the end clamps to Length and before the start to zero. Pause and resume
            // keep the position, and Stop resets it to zero.
            AudioPlayer player = AudioPlayer.Create(new AudioDevice(() => new SilentOutput()));
            player.Play(track);
            Assert.True(player.IsPlaying);
            Assert.Same(track, Player.Current.ActiveTrack);
            // SilentOutput never reads while playing, so the position changes only through Seek.
            player.Seek(AudioPlayer.SeekStep);
            player.Pause();
            Assert.True(player.IsPaused);
            Assert.Equal(AudioPlayer.SeekStep, player.Position);
            player.Resume();
            Assert.Equal(AudioPlayer.SeekStep, player.Position);
            player.Seek(TimeSpan.FromMinutes(5));
            Assert.Equal(player.Length, player.Position);
            player.Seek(TimeSpan.FromMinutes(-5));
            Assert.Equal(TimeSpan.Zero, player.Position);
            player.Seek(AudioPlayer.SeekStep);
            player.Stop();
            Assert.Equal(TimeSpan.Zero, player.Position);
        }

        [Fact]
        public void EndedTrackPlaysTheNext()
        {
            // The factory stores the instance it makes, so the test can raise the end event on the
            // output the player uses.
            SilentOutput output = null;
            AudioPlayer player = AudioPlayer.Create(new AudioDevice(() => output = new SilentOutput()));
            Track second = new Track { Id = "2", Uri = track.Uri };
            Player.Current.Playlist.Clear();
            Player.Current.Playlist.Add(track);
            Player.Current.Playlist.Add(second);
            player.Play(track);
            player.Seek(player.Length);
            // Ending the first track after seeking to its end must start the next playlist entry
            // from zero.
            output.End();
            Assert.Same(second, Player.Current.ActiveTrack);
            Assert.Equal(TimeSpan.Zero, player.Position);
        }

        [Fact]
        public void VolumeAndMuteChangeTheLevelWithinRange()
        {
            SilentOutput output = null;
            AudioPlayer player = AudioPlayer.Create(new AudioDevice(() => output = new SilentOutput()));
            player.Play(track);
            // Volume stays within 0 to 1: a step up must end at 1, and one step down from 0.05
            // must land on 0 exactly.
            player.Volume += AudioPlayer.VolumeStep;
            Assert.Equal(1f, player.Volume);
            short full = output.Level();
            // At full volume the sample must sit near 8224, the value written; at 0.5 it must be
            // within 2 of half of that.
            Assert.InRange(full, 8000, 8300);
            player.Volume = 0.05f;
            player.Volume -= AudioPlayer.VolumeStep;
            Assert.Equal(0f, player.Volume);
            player.Volume = 0.5f;
            Assert.InRange(output.Level(), full / 2 - 2, full / 2 + 2);
            // Mute zeroes the samples but keeps the volume, so unmuting restores 0.5 and the half
            // level.
            player.ToggleMute();
            Assert.True(player.IsMuted);
            Assert.Equal(0, output.Level());
            player.ToggleMute();
            Assert.False(player.IsMuted);
            Assert.Equal(0.5f, player.Volume);
            Assert.InRange(output.Level(), full / 2 - 2, full / 2 + 2);
        }

        [Fact]
        public void NextAndPreviousFollowTrackMode()
        {
            // In the default mode Next(1) and Next(-1) give the following and previous entries,
            // and null past either end. RepeatOne returns the active track, and shuffle is only
            // checked to stay within the playlist.
            Player list = new Player();
            Track a = new Track { Id = "a" }, b = new Track { Id = "b" };
            list.Playlist.Add(a);
            list.Playlist.Add(b);
            list.ActiveTrack = a;
            Assert.Same(b, list.Next(1));
            Assert.Null(list.Next(-1));
            list.ActiveTrack = b;
            Assert.Null(list.Next(1));
            Assert.Same(a, list.Next(-1));
            list.Mode = TrackMode.RepeatOne;
            Assert.Same(b, list.Next(1));
            list.Mode = TrackMode.Shuffle;
            Assert.Contains(list.Next(1), list.Playlist);
        }
    }
}
