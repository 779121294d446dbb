/*
 * Declares the handler signature for events raised with NotifyEventArgs.
 */
namespace Sentinels {

    internal delegate void NotifyEventHandler(object sender, NotifyEventArgs e);
}
