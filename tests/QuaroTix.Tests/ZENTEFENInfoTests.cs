using System.IO;
using Xunit;

namespace QuaroTix.Tests
{
  public class ZENTEFENInfoTests
  {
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
    public void UnreadableLicenceSendsCrashReport()
    {
      File.WriteAllText(License, "not a licence");
      int port;
      using (Run server = Run.Stub("report_server.py", out port))
      using (Run.Program("ZENTEFENInfo.exe", "", port))
      {
        Assert.Equal("POST http://www.vendor.example/error", server.WaitFor("POST"));
        Assert.Equal("  program=ZENTEFENInfo", server.WaitFor("  program="));
        Assert.StartsWith("  Message=There is an error in XML document", server.WaitFor("  Message="));
      }
    }
  }
}
