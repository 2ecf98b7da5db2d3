using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FS_CLIENT.Networking;
using Xunit;

public class Tests
{
    static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    static Process Start(string exe, string dir, string args = "")
    {
        return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args) { WorkingDirectory = dir, UseShellExecute = false });
    }

    static bool WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
            Thread.Sleep(100);
        return done();
    }

    [Fact]
    public void UpdaterSwapsInTheUpdateAndStartsIt()
    {
        string dir = NewFolder(), update = "#!/bin/sh\ntouch started\n";
        File.WriteAllText(Path.Combine(dir, "Launcher.exe"), "old");
        File.WriteAllText(Path.Combine(dir, "Launcher_Update.exe"), update);
        Process.Start("chmod", "+x " + Path.Combine(dir, "Launcher_Update.exe")).WaitForExit();
        Start("Updater.exe", dir).WaitForExit();
        Assert.True(WaitFor(() => File.Exists(Path.Combine(dir, "started"))));
        Assert.Equal(update, File.ReadAllText(Path.Combine(dir, "Launcher.exe")));
    }

    [Fact]
    public void GameBytesComeBackThroughTheProxyOnceTheFilesPass()
    {
        string dir = NewFolder();
        File.WriteAllText(Path.Combine(dir, "a.dat"), "a");
        Process server = Start("Server.exe", dir, "\"" + dir + "\""), launcher = null;
        try
        {
            Thread.Sleep(1000);
            launcher = Start("Launcher.exe", dir);
            var game = new TcpClient();
            Assert.True(WaitFor(() => { try { game.Connect("127.0.0.1", 11102); } catch (SocketException) { } return game.Connected; }));
            game.Client.Send(Encoding.ASCII.GetBytes("game bytes"));
            var buffer = new byte[100];
            game.Client.ReceiveTimeout = 5000;
            Assert.Equal("game bytes", Encoding.ASCII.GetString(buffer, 0, game.Client.Receive(buffer)));
        }
        finally
        {
            launcher?.Kill();
            server.Kill();
        }
    }

    [Fact]
    public void FileHashRepliesInTheListsOrderWithAnEmptyLineForAMissingFile()
    {
        string dir = NewFolder(), a = Path.Combine(dir, "a"), b = Path.Combine(dir, "b");
        File.WriteAllText(a, "a");
        File.WriteAllText(b, "b");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var server = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        string list = b + "\n" + Path.Combine(dir, "missing") + "\n" + a;
        Handle.Packet(BitConverter.GetBytes((ushort)Headers.FileList).Concat(Encoding.UTF8.GetBytes(list)).ToArray(), listener.AcceptSocket());
        var buffer = new byte[1024];
        int n = server.Client.Receive(buffer);
        Assert.Equal("92-EB-5F-FE-E6-AE-2F-EC-3A-D7-1C-77-75-31-57-8F\n\n0C-C1-75-B9-C0-F1-B6-A8-31-C3-99-E2-69-77-26-61", Encoding.UTF8.GetString(buffer, 2, n - 2));
    }
}
