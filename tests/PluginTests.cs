/*
 * Tests drive both plug-ins through the server interface the way a host would: subscribe to
 * OnSend, start the service, wait for sends with timeouts, check the fields, and stop. The
 * heartbeat tests check the timing and content of its sends and which data it appends to a file.
 * The message test drops one malformed and one well-formed file into the watched folder and
 * expects one send, both files deleted, and nothing left open.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PriteTix;
using Xunit;
using 布谷鸟服务器端插件;
using 服务器端群发消息插件;

public class PluginTests
{
    /// <summary>
    /// Polls every 100 ms until the condition holds or the deadline passes, then checks once more
    /// so a condition met right at the deadline still counts.
    /// </summary>
    static bool WaitFor(Func<bool> done, int seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end) { Thread.Sleep(100); }
        return done();
    }

    [DllImport("libc")]
    static extern int readlink(string path, byte[] buffer, int size);

    // The files this process holds open, read off its handles in /proc.
    static string[] OpenFiles()
    {
        // Each entry here is a link to an open file; readlink returns the target's length, or -1
        // on failure, which becomes an empty string.
        return Directory.GetFiles("/proc/self/fd").Select(fd =>
        {
            byte[] buffer = new byte[4096];
            int length = readlink(fd, buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : "";
        }).ToArray();
    }

    static BlockingCollection<SisenSendEventArgs> Subscribe(SisenMESS_Server_Inteface plugin)
    {
        var sends = new BlockingCollection<SisenSendEventArgs>();
        // The handler may run on the plug-in's own thread, so sends go into a thread-safe
        // collection that the test can wait on with a timeout.
        plugin.OnSend += (sender, e) => sends.Add(e);
        return sends;
    }

    [Fact]
    public void Heartbeat_SendsLocalTimeUntilStopped()
    {
        var plugin = new HeartbeatPlugin();
        var sends = Subscribe(plugin);
        plugin.StartService();
        SisenSendEventArgs e;
        Assert.True(sends.TryTake(out e, 8000));
        plugin.StopService();
        Assert.False(e.IsMsg);
        Assert.Equal(SisenSendtoType.等于, e.SendToType);
        Assert.Equal("", e.SenderID);
        Assert.Equal("", e.ToUserID);
        DateTime sent = DateTime.Parse(Encoding.UTF8.GetString(e.SendBytes));
        Assert.InRange(DateTime.Now - sent, TimeSpan.Zero, TimeSpan.FromSeconds(3));
        // After StopService no further send may arrive, even within a 6-second window.
        Assert.False(sends.TryTake(out e, 6000));
    }

    [Fact]
    public void Heartbeat_ReceiveDataAppendsBytesOnly()
    {
        // Starts from no file so the text read back holds only this test's bytes.
        File.Delete("C:\\Plug_aaa.txt");
        var plugin = new HeartbeatPlugin();
        plugin._ReceiveData(Encoding.UTF8.GetBytes("你好"));
        plugin._ReceiveData(Encoding.UTF8.GetBytes(" world"));
        // A string and null are not byte arrays, so the expected text leaves them out.
        plugin._ReceiveData("text");
        plugin._ReceiveData(null);
        Assert.Equal("你好 world", File.ReadAllText("C:\\Plug_aaa.txt"));
    }

    [Fact]
    public void SendMsg_SendsWellFormedFilesAndDeletesAll()
    {
        string folder = Application.StartupPath + @"\Server_Plug_in\Abet_File\ServerMsgList\";
        var plugin = new SisenServerSendMsg_Plugins();
        var sends = Subscribe(plugin);
        plugin.StartService();
        Assert.True(WaitFor(() => Directory.Exists(folder), 5));
        Thread.Sleep(500);
        string good = Path.Combine(folder, "good.sisenmsg"), bad = Path.Combine(folder, "bad.sisenmsg");
        // "maybe" in the first line is not True or False, so only the good file should send, with
        // its two body lines joined by "<br>".
        File.WriteAllText(bad, "maybe\nadmin\nu1\nTrue\nhi");
        File.WriteAllText(good, "True\nadmin\nu1\nTrue\nline1\nline2");
        SisenSendEventArgs e;
        Assert.True(sends.TryTake(out e, 10000));
        Assert.True(e.IsMsg);
        Assert.Equal("admin", e.SenderID);
        Assert.Equal("u1", e.ToUserID);
        Assert.Equal(SisenSendtoType.UserID, e.SendToType);
        Assert.Equal("line1<br>line2", Encoding.UTF8.GetString(e.SendBytes));
        Assert.True(WaitFor(() => !File.Exists(good) && !File.Exists(bad), 10));
        // The skipped file must not be left open by this process.
        Assert.DoesNotContain(OpenFiles(), f => f.Contains("bad.sisenmsg"));
        Assert.False(sends.TryTake(out e, 500));
        plugin.StopService();
    }
}
