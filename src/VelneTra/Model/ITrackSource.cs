/*
 * Declares one contract for handing out a collection of tracks on request.
 */
namespace VelneTra.Model {
    public interface ITrackSource {
        TrackCollection GetTracks();
    }
}
