/*
 * Packet type codes as ushort, numbered 0 (FileHash) through 4 (Banned).
 */
namespace FS_CLIENT.Networking
{
    public enum Headers : ushort
    {
        FileHash,
        FileList,
        Manipulated,
        Success,
        Banned
    }
}
