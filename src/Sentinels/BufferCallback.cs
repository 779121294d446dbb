/*
 * Delegate type taking a native-sized integer and a byte count, returning an int.
 */
namespace Sentinels
{
    public delegate int BufferCallback(nint data, int size);
}
