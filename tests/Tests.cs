/*
 * Runs the built programs under mono, each in a fresh temp folder. The tests check three things:
 * the updater replacing and starting the launcher, game bytes making a round trip once the stub
 * server accepts the file hashes, and the FileHash reply that Handle builds for missing files.
 */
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
        // A random folder per test keeps runs from seeing each other's files.
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    static Process Start(string exe, string dir, string args = "")
    {
        // The working directory is set to dir because Handle opens listed file names relative to
        // it.
        return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args) { WorkingDirectory = dir, UseShellExecute = false });
    }

    static bool WaitFor(Func<bool> done)
    {
        // Polls up to 100 times at 100 ms, about ten seconds, and then checks one last time.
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
        // The update is a shell script, so it needs the execute bit before the updater can start
        // it.
        Process.Start("chmod", "+x " + Path.Combine(dir, "Launcher_Update.exe")).WaitForExit();
        Start("Updater.exe", dir).WaitForExit();
        // Starting the script is only proven by the file it touches. That may happen after the
        // updater has exited, so the test polls for it.
        Assert.True(WaitFor(() => File.Exists(Path.Combine(dir, "started"))));
        Assert.Equal(update, File.ReadAllText(Path.Combine(dir, "Launcher.exe")));
    }

    [Fact]
    public void GameBytesComeBackThroughTheProxyOnceTheFilesPass()
    {
        string dir = NewFolder();
        foreach (string file in new[] { "a.dat", "b.dat" })
            File.WriteAllText(Path.Combine(dir, file), file);
        // The server only sends bare file names, and the launcher runs in the same folder, so its
        // hashes match and it gets Success.
        Process server = Start("Server.exe", dir, "\"" + dir + "\""), launcher = null;
        try
        {
            // This gives the server time to bind its ports before the launcher connects.
            Thread.Sleep(1000);
            launcher = Start("Launcher.exe", dir);
            var game = new TcpClient();
            // Connecting is retried because 11102 only opens after the launcher receives Success.
            Assert.True(WaitFor(() => { try { game.Connect("127.0.0.1", 11102); } catch (SocketException) { } return game.Connected; }));
            game.Client.Send(Encoding.ASCII.GetBytes("game bytes"));
            var buffer = new byte[100];
            game.Client.ReceiveTimeout = 5000;
            // The stub's 11101 port echoes, so the same bytes are expected back.
            Assert.Equal("game bytes", Encoding.ASCII.GetString(buffer, 0, game.Client.Receive(buffer)));
            // With the proxy server down, a game's connection is closed and the launcher lives on.
            server.Kill();
            server.WaitForExit();
            game = new TcpClient("127.0.0.1", 11102);
            game.Client.ReceiveTimeout = 5000;
            // A Receive that returns 0 means the launcher closed this connection.
            Assert.Equal(0, game.Client.Receive(buffer));
            Assert.False(launcher.WaitForExit(500));
        }
        finally
        {
            // launcher is still null if the code failed before it was started.
            launcher?.Kill();
            if (!server.HasExited)
                server.Kill();
        }
    }

    [Fact]
    public void FileHashHasAnEmptyLineForAMissingFile()
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        // Connecting the UDP socket to its own endpoint makes Handle's reply arrive back on the
        // same socket.
        socket.Connect(socket.LocalEndPoint);
        Handle.Packet(BitConverter.GetBytes((ushort)Headers.FileList).Concat(Encoding.UTF8.GetBytes("missing\nmissing")).ToArray(), socket);
        var buffer = new byte[100];
        // The reply is expected to be two header bytes and then one newline byte, 10, which joins
        // the two empty hash lines.
        Assert.Equal(new byte[] { 0, 0, 10 }, buffer.Take(socket.Receive(buffer)));
    }
}
