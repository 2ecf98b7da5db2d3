namespace FS_CLIENT
{
    static class Config
    {
        /// <summary>
        /// Address of the file-check and proxy servers.
        /// </summary>
        public static string IP = "127.0.0.1";
    }
}
