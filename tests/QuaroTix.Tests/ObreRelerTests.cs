using System.IO;
using System.Windows.Forms;
using Xunit;
using ZENTEFEN.WIN;

namespace QuaroTix.Tests
{
  public class ObreRelerTests
  {
    public ObreRelerTests()
    {
      // The corrupt-settings test writes a variant's file as this path plus the variant name.
      InfoPointViewCfg.Cfg_file_std = Run.Data + @"\QuaroTixViewCfg.xml";
      File.Delete(Path.Combine(Run.Data, "ZENTEFENServerCfg.xml"));
    }

    [Fact]
    public void SettingsOfAVariantAreSavedAndLoaded()
    {
      new InfoPointViewCfg("sala2") { InputCodice = true, NumPassi = 3 }.Save();
      InfoPointViewCfg loaded = InfoPointViewCfg.Load("sala2");
      Assert.True(loaded.InputCodice);
      Assert.Equal(3, loaded.NumPassi);
      // Multivideo holds the variant name, and a variant never saved loads as null.
      Assert.Equal("sala2", loaded.Multivideo);
      Assert.Null(InfoPointViewCfg.Load("sala3"));
    }

    [Fact]
    public void CorruptSettingsGiveNull()
    {
      // Text that Load cannot read gives null instead of an exception.
      File.WriteAllText(InfoPointViewCfg.Cfg_file_std + "rotto", "not gzip");
      Assert.Null(InfoPointViewCfg.Load("rotto"));
    }

    /// <summary>
    /// ShowDialogInizio blocks in a modal loop, so the answer comes from a WinForms timer that
    /// ticks inside that loop after 200 ms; stopping it first keeps a second tick from clicking
    /// again.
    /// </summary>
    static void Answer(Form_conf dialog, string server, string port, string button)
    {
      using (Timer timer = new Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          timer.Stop();
          dialog.Controls["txtServer"].Text = server;
          dialog.Controls["txtPorta"].Text = port;
          ((Button)dialog.Controls[button]).PerformClick();
        };
        timer.Start();
        dialog.ShowDialogInizio();
      }
    }

    [Fact]
    public void SetupDialogCambioSavesTypedServerAndNoLeavesIt()
    {
      Form_conf dialog = new Form_conf();
      Answer(dialog, "127.0.0.1", "9100", "btnCambio");
      Assert.Equal(btnClicked.Cambio, dialog.ret_type);
      // A new Form_conf reads the file, so this proves Cambio saved the values rather than only
      // setting dialog.cfg.
      Assert.Equal("9100", new Form_conf().cfg.PortaLocale);
      Answer(dialog, "altro", "1", "btnNo");
      Assert.Equal(btnClicked.No, dialog.ret_type);
      // After No, both the dialog's cfg and the saved file still hold what Cambio stored.
      Assert.Equal("127.0.0.1", dialog.cfg.ServerLocale);
      Assert.Equal("9100", ServerCfg.Load().PortaLocale);
    }

    [Fact]
    public void MainWindowShowsVideoAndClosesSplash()
    {
      SplashScreen.ShowSplashScreen("ObreReler");
      // Waits until the splash has loaded, so the final opacity of 0 shows it was closed, not that
      // it never appeared.
      while (SplashScreen.GetOpacity() == 0)
      {
        System.Threading.Thread.Sleep(50);
      }
      // With a null client, closing Form1 skips ConClose.
      Form1 form = new Form1(null, new InfoPointViewCfg(), "ObreReler", "video.mp4");
      string shown = null;
      form.Shown += (sender, e) =>
      {
        // Shown comes after Load, whose handler returns only once the splash has faded in and been
        // closed.
        shown = form.Controls[0].Text;
        form.Close();
      };
      Application.Run(form);
      Assert.Equal("video.mp4", shown);
      Assert.Equal(0, SplashScreen.GetOpacity());
    }

    [Fact]
    public void StartOpensProductServer()
    {
      new InfoPointViewCfg("") { InputCodice = true }.Save();
      int port;
      using (Run server = Run.Stub("zentefen_server.py", out port, "1/0=LOMBARDIA"))
      {
        new ServerCfg { ServerLocale = "127.0.0.1", PortaLocale = port.ToString() }.Save();
        using (Run.Program("ObreReler.exe", "", 0))
        {
          // The four requests are checked in the order the program sends them; WaitFor skips any
          // other printed lines.
          Assert.Equal("CONOPEN ObreReler", server.WaitFor("CON"));
          Assert.Equal("ARCOPEN 1", server.WaitFor("ARC"));
          Assert.Equal("TABOPEN 0", server.WaitFor("TAB"));
          Assert.Equal("TABGETREGION", server.WaitFor("TAB"));
        }
      }
    }

    [Fact]
    public void CrashSendsReportWithLicenceCode()
    {
      File.WriteAllText(Path.Combine(Run.Data, "ZENTEFENLicense.xml"), "<LicenseData><CodeToSend>F-0815</CodeToSend></LicenseData>");
      int port;
      using (Run server = Run.Stub("report_server.py", out port))
      using (Run.Program("ObreReler.exe", "-m", port))
      {
        Assert.Equal("POST http://www.errorreport.example/error", server.WaitFor("POST"));
        Assert.Equal("  program=ObreReler", server.WaitFor("  program="));
        Assert.Equal("  codice_farmacia=F-0815", server.WaitFor("  codice_farmacia="));
      }
    }
  }
}
