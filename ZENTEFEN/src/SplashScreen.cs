using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ZENTEFEN.WIN
{
  /// <summary>
  /// Borderless window with the product name, on its own thread, that fades in to full opacity.
  /// </summary>
  public class SplashScreen : Form
  {
    static volatile SplashScreen form;

    SplashScreen(string prodName)
    {
      FormBorderStyle = FormBorderStyle.None;
      StartPosition = FormStartPosition.CenterScreen;
      ShowInTaskbar = false;
      ClientSize = new Size(400, 150);
      Opacity = 0;
      Controls.Add(new Label { Text = prodName, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 24) });
      System.Windows.Forms.Timer fade = new System.Windows.Forms.Timer { Interval = 50 };
      fade.Tick += (sender, e) =>
      {
        // Rounded, so that the steps end at exactly 1.0.
        Opacity = Math.Min(1.0, Math.Round(Opacity + 0.05, 2));
        if (Opacity == 1.0)
        {
          fade.Stop();
        }
      };
      Load += (sender, e) => { form = this; fade.Start(); };
    }

    public static void ShowSplashScreen(string prodName)
    {
      Thread thread = new Thread(() => Application.Run(new SplashScreen(prodName)));
      thread.IsBackground = true;
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    /// <summary>
    /// The splash's opacity, 0 while it does not exist yet.
    /// </summary>
    public static double GetOpacity()
    {
      SplashScreen splash = form;
      return splash == null ? 0 : (double)splash.Invoke(new Func<double>(() => splash.Opacity));
    }

    /// <summary>
    /// Closes the splash from any thread, once it exists and has faded in.
    /// </summary>
    public static void CloseForm()
    {
      while (GetOpacity() != 1.0)
      {
        Thread.Sleep(50);
      }
      SplashScreen splash = form;
      form = null;
      splash.Invoke(new Action(splash.Close));
    }
  }
}
