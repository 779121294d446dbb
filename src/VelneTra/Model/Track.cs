/*
 * Describes one playable track and parses it from a '|'-split record. The fields come in the order
 * id, title, artist, album and URI, shared by folder .track files and service records.
 */
using System;

namespace VelneTra.Model
{
    public class Track : BindableObject
    {
        bool m_selected;

        public string Id { get; set; }
        public Uri Uri { get; set; }
        public string Title { get; set; } = "";
        public string Artist { get; set; } = "";
        public string Album { get; set; } = "";

        public bool IsSelected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                NotifyChange(nameof(IsSelected));
            }
        }

        public string GetTrackIdentity()
        {
            // This identity is used for duplicate checks: the Id, else the URI text, else null.
            return Id ?? Uri?.ToString();
        }

        public static Track Parse(string[] f)
        {
            // The record needs at least five fields, and the Uri constructor throws on text that
            // is not an absolute URI.
            return new Track { Id = f[0], Title = f[1], Artist = f[2], Album = f[3], Uri = new Uri(f[4]) };
        }
    }

    /// <summary>
    /// Stands in a collection's list while its tracks are loading.
    /// </summary>
    public sealed class LazyTrack : Track
    {
    }
}
