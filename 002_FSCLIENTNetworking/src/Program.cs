using System;
using System.Windows.Forms;
using FS_CLIENT.Networking;

namespace FS_CLIENT
{
    static class Program
    {
        /// <summary>
        /// Starts the file check; the message loop runs until Application.Exit().
        /// </summary>
        [STAThread]
        static void Main()
        {
            new Client().Connect();
            Application.Run();
        }
    }
}
