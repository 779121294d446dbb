/*
 * Names twelve kinds of track collection, numbered zero to eleven with no gaps, so Library is the
 * default value.
 */
using System.Collections.Generic;
namespace VelneTra.Model {
    /// <summary>
    /// Indicates the type of track collection.
    /// </summary>
    public enum TrackCollectionType : int {
        Library = 0,
        Playlist = 1,
        AlbumList = 2,
        ArtistList = 3,
        GenreList = 4,
        FolderList = 5,
        RecentList = 6,
        Favorites = 7,
        Queue = 8,
        History = 9,
        SearchResults = 10,
        /// <summary>
        /// Custom is the highest value, so an integer above eleven cast to this type names no
        /// member.
        /// </summary>
        Custom = 11,
    }
}
