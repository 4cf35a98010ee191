/*
 * Shows a fixed-size dialog with server and port boxes and three buttons, each recording its own
 * value in ret_type before closing. Ok and Cambio copy both boxes into cfg and save it; No leaves
 * cfg and the file untouched. Callers open it through ShowDialogInizio, which refills the boxes
 * from cfg each time.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZENTEFEN.WIN
{
  public enum btnClicked { Ok, Cambio, No }

  /// <summary>
  /// Setup dialog for the product server. Ok and Cambio store and save the typed server and port;
  /// No, or closing the window, leaves them as they were.
  /// </summary>
  public class Form_conf : Form
  {
    /// <summary>
    /// Starts from the saved file, or empty strings when none is saved; an unreadable file makes
    /// the constructor throw.
    /// </summary>
    public ServerCfg cfg = ServerCfg.Load() ?? new ServerCfg();
    public btnClicked ret_type = btnClicked.No;
    /// <summary>
    /// The Name lets callers find the box through Controls["txtServer"].
    /// </summary>
    TextBox txtServer = new TextBox { Name = "txtServer", Location = new Point(80, 12), Width = 200 };
    TextBox txtPorta = new TextBox { Name = "txtPorta", Location = new Point(80, 42), Width = 200 };

    public Form_conf()
    {
      Text = "Configurazione server";
      ClientSize = new Size(290, 110);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      Controls.Add(new Label { Text = "Server", Location = new Point(10, 15), Width = 70 });
      Controls.Add(new Label { Text = "Porta", Location = new Point(10, 45), Width = 70 });
      Controls.Add(txtServer);
      Controls.Add(txtPorta);
      AddButton(btnClicked.Ok, 10);
      AddButton(btnClicked.Cambio, 105);
      AddButton(btnClicked.No, 200);
    }

    void AddButton(btnClicked type, int left)
    {
      // The Name is "btn" plus the enum name, for example "btnCambio", so the button can be found
      // in Controls.
      Button button = new Button { Name = "btn" + type, Text = type.ToString(), Location = new Point(left, 75) };
      button.Click += (sender, e) =>
      {
        ret_type = type;
        if (type != btnClicked.No)
        {
          cfg.ServerLocale = txtServer.Text;
          cfg.PortaLocale = txtPorta.Text;
          cfg.Save();
        }
        Close();
      };
      Controls.Add(button);
    }

    public void ShowDialogInizio()
    {
      txtServer.Text = cfg.ServerLocale;
      txtPorta.Text = cfg.PortaLocale;
      // Reset on each showing, so a window closed by its frame reports No even after an earlier
      // Cambio.
      ret_type = btnClicked.No;
      ShowDialog();
    }
  }
}
