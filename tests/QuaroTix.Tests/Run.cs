using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuaroTix.Tests
{
  /// <summary>
  /// A program or stand-in started as a user starts it, with what it prints read line by line.
  /// LocalApplicationData, of this process and of those it starts, is a fresh folder, Data.
  /// </summary>
  class Run : IDisposable
  {
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "quarotix-tests-" + Guid.NewGuid().ToString("N"));
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
    readonly Process process;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();

    static Run()
    {
      Directory.CreateDirectory(Data);
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
    }

    Run(string file, string arguments, int proxyPort)
    {
      ProcessStartInfo start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Root };
      start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + proxyPort;
      process = Process.Start(start);
      process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
      process.BeginOutputReadLine();
    }

    /// <summary>
    /// Starts a stand-in of stubs/ on a free port and waits until it listens.
    /// </summary>
    public static Run Stub(string script, out int port, string arguments = "")
    {
      TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      Run stub = new Run("python3", "stubs/" + script + " " + port + " " + arguments, 0);
      stub.WaitFor("listening");
      return stub;
    }

    /// <summary>
    /// Starts one of the programs with mono, its web requests sent to the report stand-in.
    /// </summary>
    public static Run Program(string exe, string arguments, int reportPort)
    {
      return new Run("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + " " + arguments, reportPort);
    }

    /// <summary>
    /// The next line that starts with the prefix; lines before it are skipped.
    /// </summary>
    public string WaitFor(string prefix, int seconds = 30)
    {
      string line;
      while (lines.TryTake(out line, TimeSpan.FromSeconds(seconds)))
      {
        if (line.StartsWith(prefix))
        {
          return line;
        }
      }
      throw new TimeoutException("nothing printed that starts with " + prefix);
    }

    public void Dispose()
    {
      if (!process.HasExited)
      {
        process.Kill();
      }
    }
  }
}
