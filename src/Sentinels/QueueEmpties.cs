namespace Sentinels
{
    /// <summary>
    /// Memberless sealed class whose shared Empty instance is distinguishable only by reference.
    /// </summary>
    internal sealed class QueueEmpties
    {
        internal static readonly QueueEmpties Empty = new QueueEmpties();
    }
}
