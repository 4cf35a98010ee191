using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace QuaroTix.Tests
{
  public class ZENTEFENInfoTests
  {
    /// <summary>
    /// The same path LicenseData.Load reads, since LocalApplicationData points to Data.
    /// </summary>
    static readonly string License = Path.Combine(Run.Data, "ZENTEFENLicense.xml");

    [Fact]
    public void StartPostsUsageRecordWithLicenceCode()
    {
      File.WriteAllText(License, "<LicenseData><CodeToSend>F-4711</CodeToSend></LicenseData>");
      int port;
      using (Run server = Run.Stub("report_server.py", out port))
      using (Run.Program("ZENTEFENInfo.exe", "", port))
      {
        Assert.Equal("POST http://www.vendor.example/stat/ZENTEFENInfo", server.WaitFor("POST"));
        Assert.Equal("  program=ZENTEFENInfo", server.WaitFor("  program="));
        Assert.Equal("  farmacia=ZENTEFENInfo", server.WaitFor("  farmacia="));
        Assert.Equal("  codice=F-4711", server.WaitFor("  codice="));
      }
    }

    [Fact]
    public void UnreadableLicenceIsWrittenToConsoleAndProgramGoesOn()
    {
      File.WriteAllText(License, "not a licence");
      int port;
      using (Run server = Run.Stub("report_server.py", out port))
      using (Run program = Run.Program("ZENTEFENInfo.exe", "", port))
      {
        // The serializer's exception text appears on the program's output, and no usage record is
        // posted within 5 seconds.
        program.WaitFor("System.InvalidOperationException: There is an error in XML document");
        Assert.Throws<TimeoutException>(() => server.WaitFor("POST", 5));
      }
    }

    [Fact]
    public void CrashReportIsPostedWithLicenceCodeThenShown()
    {
      File.WriteAllText(License, "<LicenseData><CodeToSend>F-4711</CodeToSend></LicenseData>");
      // The handler is private and static, so it is fetched by reflection from the assembly that
      // holds SyreLio.
      MethodInfo handler = typeof(SyreLio).Assembly.GetType("QuaroTix.Program").GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static);
      string shown = null;
      int port;
      using (Run server = Run.Stub("report_server.py", out port))
      {
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        Thread thread = new Thread(() =>
        {
          Timer timer = new Timer { Interval = 200 };
          timer.Tick += (sender, e) =>
          {
            timer.Stop();
            shown = Application.OpenForms[0].Text;
            Application.OpenForms[0].Close();
          };
          timer.Start();
          handler.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new IOException("disco pieno"), false) });
        });
        thread.Start();
        Assert.Equal("POST http://www.vendor.example/error", server.WaitFor("POST"));
        Assert.Equal("  Message=disco pieno", server.WaitFor("  Message="));
        Assert.Equal("  codice_farmacia=F-4711", server.WaitFor("  codice_farmacia="));
        // Joining first ensures the timer has run, so shown holds the window's title.
        thread.Join();
        Assert.Equal("Errore", shown);
      }
    }
  }
}
