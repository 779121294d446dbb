/*
 * Declares two delegate types with the same signature, each taking a sender and
 * StateChangedEventArgs.
 */
namespace Sentinels {
    public delegate void NotifyHandler(object sender, Sentinels.StateChangedEventArgs e);
    public delegate void StateChangedHandler(object sender, Sentinels.StateChangedEventArgs e);
}
