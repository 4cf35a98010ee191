using System.Drawing;
using System.Windows.Forms;
using ZENTEFEN;
using ZENTEFEN.WIN;

namespace QuaroTix
{
  /// <summary>
  /// Main window of ObreReler: shows the video file it was started with, closes the splash when it
  /// loads and the server connection when it closes.
  /// </summary>
  public class Form1 : Form
  {
    public Form1(zentefen zentefen, InfoPointViewCfg cfg, string prodName, string file_video)
    {
      Text = prodName;
      ClientSize = new Size(640, 360);
      Controls.Add(new Label { Text = file_video, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
      Load += (sender, e) => SplashScreen.CloseForm();
      FormClosed += (sender, e) =>
      {
        if (zentefen != null)
        {
          zentefen.ConClose();
        }
      };
    }
  }
}
