using System.IO;
using System.Net.Sockets;

namespace ZENTEFEN
{
  /// <summary>
  /// Client of the ZENTEFEN product server: one text line a request, one line a reply,
  /// "OK [text]" or "ERR message". A refused request returns false and leaves the message in err_msg.
  /// </summary>
  public class zentefen
  {
    public string err_msg = "";
    string server;
    int port;
    string prodName;
    TcpClient client;
    StreamReader reader;
    StreamWriter writer;

    public zentefen(string server, int port, string prodName)
    {
      this.server = server;
      this.port = port;
      this.prodName = prodName;
    }

    /// <summary>
    /// Connects and introduces the program; a connection that cannot be made returns false.
    /// </summary>
    public bool ConOpen()
    {
      try
      {
        client = new TcpClient(server, port);
      }
      catch (SocketException ex)
      {
        err_msg = ex.Message;
        return false;
      }
      reader = new StreamReader(client.GetStream());
      writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
      return Request("CONOPEN " + prodName);
    }

    public void SetTimeout()
    {
      client.SendTimeout = 10000;
      client.ReceiveTimeout = 10000;
    }

    public bool ArcOpen(int archive)
    {
      return Request("ARCOPEN " + archive);
    }

    public bool TabOpen(int table)
    {
      return Request("TABOPEN " + table);
    }

    public bool TabGetRegion()
    {
      return Request("TABGETREGION");
    }

    public void ConClose()
    {
      try
      {
        Request("CONCLOSE");
      }
      finally
      {
        client.Close();
      }
    }

    /// <summary>
    /// Sends one request and reads its reply; a connection that drops throws IOException.
    /// </summary>
    bool Request(string line)
    {
      writer.WriteLine(line);
      string reply = reader.ReadLine();
      if (reply == null)
      {
        throw new IOException("The server closed the connection.");
      }
      if (reply == "OK" || reply.StartsWith("OK "))
      {
        return true;
      }
      err_msg = reply.StartsWith("ERR ") ? reply.Substring(4) : reply;
      return false;
    }
  }
}
