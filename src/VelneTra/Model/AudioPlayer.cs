/*
 * AudioDevice delays creating the NAudio output until Open. AudioPlayer opens a reader for each
 * track, wraps it in a volume stage and feeds it through a 16-bit converter to that output. Play
 * closes the previous output and reader first, so only one pair exists at a time, and a natural
 * end of playback moves on to Player.Current.Next(1). The volume stage belongs to the current
 * track, while the stored volume and the mute flag carry over to the next one.
 */
using System;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace VelneTra.Model
{
    /// <summary>
    /// The sound output, chosen by the user's <see cref="SoundOutputDriver"/>.
    /// </summary>
    public sealed class AudioDevice
    {
        readonly Func<IWavePlayer> create;

        public AudioDevice(Func<IWavePlayer> create)
        {
            this.create = create;
        }

        public static AudioDevice GetDefault()
        {
            // The setting is read each time an output is opened, not when the device is created.
            // "WaveOut" selects WaveOutEvent, and any other value, or none, selects
            // DirectSoundOut.
            return new AudioDevice(() => Setting.Instance().Get(nameof(SoundOutputDriver)) as string == nameof(SoundOutputDriver.WaveOut)
                ? (IWavePlayer)new WaveOutEvent() : new DirectSoundOut());
        }

        public IWavePlayer Open()
        {
            return create();
        }
    }

    /// <summary>
    /// Plays tracks through NAudio: play, pause, stop, seek, volume and mute.
    /// </summary>
    public sealed class AudioPlayer
    {
        public static readonly TimeSpan SeekStep = TimeSpan.FromSeconds(10);
        public const float VolumeStep = 0.1f;

        readonly AudioDevice device;
        IWavePlayer output;
        WaveStream reader;
        VolumeSampleProvider level;
        float volume = 1f;

        AudioPlayer(AudioDevice device)
        {
            this.device = device;
        }

        public static AudioPlayer Create(AudioDevice device)
        {
            return new AudioPlayer(device);
        }

        public Track Track { get; private set; }
        public bool IsMuted { get; private set; }
        public bool IsPlaying => output?.PlaybackState == PlaybackState.Playing;
        public bool IsPaused => output?.PlaybackState == PlaybackState.Paused;
        public TimeSpan Position => reader?.CurrentTime ?? TimeSpan.Zero;
        public TimeSpan Length => reader?.TotalTime ?? TimeSpan.Zero;

        public float Volume
        {
            get { return volume; }
            set
            {
                // The value is clamped to 0..1, so 1.3 becomes 1 and -0.2 becomes 0. Setting a
                // volume also unmutes.
                volume = Math.Max(0f, Math.Min(1f, value));
                IsMuted = false;
                if (level != null) level.Volume = volume;
            }
        }

        public void Play(Track track)
        {
            Close();
            Track = track;
            // Local files use AudioFileReader, and anything else is passed to
            // MediaFoundationReader as a URL string.
            reader = track.Uri.IsFile ? (WaveStream)new AudioFileReader(track.Uri.LocalPath) : new MediaFoundationReader(track.Uri.ToString());
            level = new VolumeSampleProvider(reader.ToSampleProvider()) { Volume = IsMuted ? 0f : volume };
            output = device.Open();
            output.Init(new SampleToWaveProvider16(level));
            // The handler is detached again in Close, so a replaced output's stop event cannot
            // advance the playlist.
            output.PlaybackStopped += OnPlaybackStopped;
            output.Play();
            Player.Current.ActiveTrack = track;
        }

        public void Pause()
        {
            output?.Pause();
        }

        public void Resume()
        {
            output?.Play();
        }

        public void Stop()
        {
            output?.Stop();
            // Rewinding to zero means a later Resume starts from the beginning.
            if (reader != null) reader.CurrentTime = TimeSpan.Zero;
        }

        public void Seek(TimeSpan offset)
        {
            if (reader != null)
                reader.CurrentTime = TimeSpan.FromTicks(Math.Max(0, Math.Min(Length.Ticks, (Position + offset).Ticks)));
        }

        public void ToggleMute()
        {
            IsMuted = !IsMuted;
            if (level != null) level.Volume = IsMuted ? 0f : volume;
        }

        void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Only a stop from the current output at or past the end counts as finishing. Stop
            // rewinds to zero, so it never triggers the next track.
            if (sender == output && reader != null && reader.CurrentTime >= reader.TotalTime)
            {
                Track next = Player.Current.Next(1);
                if (next != null) Play(next);
            }
        }

        public void Close()
        {
            if (output != null)
            {
                output.PlaybackStopped -= OnPlaybackStopped;
                output.Dispose();
            }
            reader?.Dispose();
            output = null;
            reader = null;
        }
    }
}
