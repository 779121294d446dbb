namespace Sentinels {

    internal delegate void NotifyHandler2(object sender, NotifyEventArgs e);
}
