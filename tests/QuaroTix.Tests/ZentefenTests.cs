using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZENTEFEN;
using ZENTEFEN.WIN;

namespace QuaroTix.Tests
{
  public class ZentefenTests
  {
    static zentefen Client(int port)
    {
      return win_zentefen.LoadFromSettings(new ServerCfg { ServerLocale = "127.0.0.1", PortaLocale = port.ToString() }, "ObreReler");
    }

    [Fact]
    public void StartSequenceRunsAgainstServer()
    {
      int port;
      using (Run server = Run.Stub("zentefen_server.py", out port, "1/0=LOMBARDIA"))
      {
        zentefen client = Client(port);
        Assert.True(client.ConOpen());
        client.SetTimeout();
        Assert.True(client.ArcOpen(1));
        Assert.True(client.TabOpen(0));
        Assert.True(client.TabGetRegion());
        client.ConClose();
        server.WaitFor("CONCLOSE");
      }
    }

    [Fact]
    public void RefusedRequestReturnsFalseWithServerMessage()
    {
      int port;
      using (Run.Stub("zentefen_server.py", out port, "2/0=VENETO"))
      {
        zentefen client = Client(port);
        Assert.True(client.ConOpen());
        Assert.False(client.ArcOpen(1));
        Assert.Equal("archivio 1 non disponibile", client.err_msg);
      }
    }

    [Fact]
    public void NoServerListeningReturnsFalseWithMessage()
    {
      // Starting and stopping a listener gives a port nothing listens on, so ConOpen turns the
      // SocketException into false and its message.
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      listener.Stop();
      zentefen client = Client(((IPEndPoint)listener.LocalEndpoint).Port);
      Assert.False(client.ConOpen());
      Assert.NotEqual("", client.err_msg);
    }

    [Fact]
    public void DroppedConnectionThrowsIOException()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      // The listener accepts and closes at once, so reading the CONOPEN reply gives null and
      // Request throws IOException.
      Task.Run(() => listener.AcceptTcpClient().Close());
      zentefen client = Client(((IPEndPoint)listener.LocalEndpoint).Port);
      Assert.Throws<IOException>(() => client.ConOpen());
      listener.Stop();
    }

    [Fact]
    public void PortThatIsNotANumberGivesNoClient()
    {
      // "abc" fails int.TryParse, so no client is made.
      Assert.Null(win_zentefen.LoadFromSettings(new ServerCfg { ServerLocale = "127.0.0.1", PortaLocale = "abc" }, "ObreReler"));
    }
  }
}
