using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Updater
{
    class Program
    {
        /// <summary>
        /// Main Updater
        /// </summary>
        static void Main(string[] args)
        {
            Console.Title = "Updating Launcher..";
            // Pause before touching Launcher.exe, which may still be running and locked.
            Thread.Sleep(1000);
            while (File.Exists("Launcher.exe") && File.Exists("Launcher_Update.exe"))
            {
                try { File.Delete("Launcher.exe"); }
                catch { Thread.Sleep(1000); }
            }

            // Runs whether or not the delete above happened, so a leftover update file is still
            // moved into place when no launcher exists; if the old launcher remains, the update
            // file stays unmoved.
            if (File.Exists("Launcher_Update.exe") && !File.Exists("Launcher.exe"))
            {
                File.Move("Launcher_Update.exe", "Launcher.exe");
            }
            Console.WriteLine("Starting launcher");
            Thread.Sleep(10);
            // Relative paths resolve against the current working directory, not the updater's own
            // folder.
            if (File.Exists("Launcher.exe"))
            {
                System.Diagnostics.Process.Start("Launcher.exe");
            }
            else
            {
                MessageBox.Show("Can not find the file specified.");
                Application.Exit();
            }
        }
    }
}
