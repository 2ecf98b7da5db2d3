using System;
using System.Windows.Forms;
using FS_CLIENT.Networking;

namespace FS_CLIENT
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new Client().Connect();
            Application.Run();
        }
    }
}
