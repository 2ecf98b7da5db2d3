/*
 * Holds one shared, changeable IP address string, preset to loopback.
 */
namespace FS_CLIENT
{
    static class Config
    {
        public static string IP = "127.0.0.1";
    }
}
