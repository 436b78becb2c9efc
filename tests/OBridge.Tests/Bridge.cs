using Xunit;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;

namespace OBridge.Tests;

/// <summary>
/// Runs the built OBridge program and talks to it over standard input and output, as its client
/// does: one command line at a time, raw bytes only after "+ READY".
/// </summary>
sealed class Bridge : IDisposable
{
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
    readonly Process _process;
    readonly BlockingCollection<int> _output = new();

    public Bridge()
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.ArgumentList.Add(typeof(BelsaRel.OBridge.Cli).Assembly.Location);
        _process = Process.Start(info);
        Stream stdout = _process.StandardOutput.BaseStream;
        new Thread(() =>
        {
            int b;
            while ((b = stdout.ReadByte()) >= 0) _output.Add(b);
            _output.CompleteAdding();
        }) { IsBackground = true }.Start();
    }

    public void Write(byte[] bytes)
    {
        _process.StandardInput.BaseStream.Write(bytes);
        _process.StandardInput.BaseStream.Flush();
    }

    public void WriteLine(string line) => Write(Encoding.UTF8.GetBytes(line + "\n"));

    public byte[] ReadBytes(int count)
    {
        var bytes = new byte[count];
        for (int i = 0; i < count; i++)
        {
            if (!_output.TryTake(out int b, Timeout)) throw new TimeoutException("No answer from the bridge");
            bytes[i] = (byte)b;
        }
        return bytes;
    }

    public string ReadLine()
    {
        var line = new List<byte>();
        int b;
        while (_output.TryTake(out b, Timeout) && b != '\n') line.Add((byte)b);
        if (b != '\n') throw new TimeoutException("No answer from the bridge: " + Encoding.UTF8.GetString(line.ToArray()));
        return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
    }

    /// <summary>Sends "1 command" and returns the answer, less the "1 " of the command ID.</summary>
    public string Ask(string command)
    {
        WriteLine("1 " + command);
        string answer = ReadLine();
        return answer.StartsWith("1 ") ? answer[2..] : answer;
    }

    /// <summary>A command answered by "+ n", n lines and OK.</summary>
    public List<string> AskLines(string command)
    {
        string ready = Ask(command);
        Assert.StartsWith("+ ", ready);
        var lines = Enumerable.Range(0, int.Parse(ready[2..])).Select(_ => ReadLine()).ToList();
        Assert.Equal("1 OK", ReadLine());
        return lines;
    }

    /// <summary>A command answered by "+ n", n raw bytes and OK.</summary>
    public string AskBytes(string command)
    {
        string ready = Ask(command);
        Assert.StartsWith("+ ", ready);
        string text = Encoding.UTF8.GetString(ReadBytes(int.Parse(ready[2..])));
        Assert.Equal("1 OK", ReadLine());
        return text;
    }

    /// <summary>A command answered by READY, then the given lines or bytes, then OK.</summary>
    public string Send(string command, params string[] lines)
    {
        Assert.Equal("+ READY", Ask(command));
        foreach (string line in lines) WriteLine(line);
        return ReadLine();
    }

    public string SendBytes(string command, byte[] bytes)
    {
        Assert.Equal("+ READY", Ask(command));
        Write(bytes);
        return ReadLine();
    }

    public int? WaitForExit(int milliseconds = 10000)
        => _process.WaitForExit(milliseconds) ? _process.ExitCode : null;

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill();
        _process.Dispose();
    }
}
