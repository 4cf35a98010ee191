/*
 * Starts the WinForms application after registering handlers for unhandled exceptions on the UI
 * thread and on other threads, and starts a separate thread that posts a usage record. Both
 * handlers build a form-encoded post of exception details plus the licence code when it loads,
 * upload it, and write the response or any upload error to the console. After that, each handler
 * shows an error box and exits the application. The handlers are registered before
 * Application.Run, so exceptions raised by the main window reach them.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Specialized;
namespace QuaroTix
{
  internal static class Program
  {
    /// <summary>
    /// Holds the value in a field so that send, which takes no arguments, can serve as the thread
    /// start delegate.
    /// </summary>
    class send_data
    {
      string farmacia;
      public send_data(string farmacia)
      {
        this.farmacia = farmacia;
      }
      /// <summary>
      /// Posts one usage record with the program name, the value passed in and the licence code.
      /// Any failure, in reading the licence or in the upload, is only written to the console.
      /// </summary>
      public void send()
      {
        // statistica
        try
        {
          // The licence is loaded inside the try, so if loading fails the whole record is skipped,
          // not sent without a code.
          string codice_farmacia=ZENTEFEN.WIN.LicenseData.Load().CodeToSend;
          WebClient req = new WebClient();
          NameValueCollection post=new NameValueCollection();
          post.Add("program", "ZENTEFENInfo");
          post.Add("farmacia", farmacia);
          post.Add("codice", codice_farmacia);
          // UploadValues blocks until the response arrives; running on its own thread keeps the
          // window from waiting.
          byte[] responseBytes = req.UploadValues("http://www.vendor.example/stat/ZENTEFENInfo", post);
          Console.WriteLine("\nResponse received was :\n{0}", Encoding.ASCII.GetString(responseBytes));
        }
        catch (Exception sendex)
        {
          if (sendex != null)
          {
            Console.WriteLine(sendex.ToString());
          }
        }


      }
    }

    [STAThread]
    static void Main()
    {
      Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
      // CatchException sends UI-thread exceptions to the ThreadException handler instead of ending
      // the process; this mode must be set before any control is created.
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
      // Catches exceptions from threads that the ThreadException handler does not cover.
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

      // per far usare ai controlli winform gli stili di xp
      Application.EnableVisualStyles();
      Application.DoEvents();

      // A new Thread is a foreground thread by default, so the process stays alive until the
      // upload ends, even after the window closes.
      System.Threading.Thread tr = new System.Threading.Thread(new send_data("ZENTEFENInfo").send);
      tr.Start();
      Application.Run(new SyreLio());
    }
   static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Exception ex = (Exception)e.ExceptionObject;
      try
      {
        WebClient req = new WebClient();
        NameValueCollection post = new NameValueCollection();
        post.Add("program", "ZENTEFENInfo");

        post.Add("Exception", e.ExceptionObject.ToString());
        post.Add("Message", ex.Message);
        post.Add("StackTrace", ex.StackTrace);
      
        // Each optional step has its own try, so a failure there still lets the report be sent.
        try
        {
          Console.WriteLine(e.ExceptionObject.ToString());
        }
        catch
        {
        };
        try
        {
          post.Add("StackTrace", ex.Source);
        }
        catch
        {
        };

        // If the licence cannot be loaded, the report is sent without codice_farmacia.
        try
        {
          ZENTEFEN.WIN.LicenseData licenseData = ZENTEFEN.WIN.LicenseData.Load();
          post.Add("codice_farmacia", licenseData.CodeToSend);
        }
        catch
        {
        }
        byte[] responseBytes = req.UploadValues("http://www.vendor.example/error", post);
        Console.WriteLine("\nResponse received was :\n{0}", Encoding.ASCII.GetString(responseBytes));
      }
      catch (Exception e2)
      {
        if (e2 != null)
        {
          Console.WriteLine(e2.ToString());
        }
      }


      // Shown whether or not the upload succeeded; the text says that an irreversible error
      // occurred and the application will close, followed by the exception message.
      System.Windows.Forms.MessageBox.Show("E' avvenuto un errore irreversibile l'applicazione verra' terminata." + "\n" + "Dati errore: " + ex.Message, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
      
      Application.Exit(new System.ComponentModel.CancelEventArgs(false));
    }
    static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
      try
      {
        WebClient req = new WebClient();
        NameValueCollection post = new NameValueCollection();
        post.Add("program", "ZENTEFENLabs");
          // Only members that are not null are added, so absent details are missing keys rather
          // than empty values.
          if (e.Exception.Source != null)
        post.Add("Exception.Source", e.Exception.Source);
          if (e.Exception.Message != null)
        post.Add("Exception.Message", e.Exception.Message);
          if (e.Exception.StackTrace != null)
        post.Add("Exception.StackTrace", e.Exception.StackTrace);
         
          if (e.Exception.TargetSite != null)
        post.Add("Exception.TargetSite", e.Exception.TargetSite.ToString());
          if (e.Exception.InnerException != null)
        post.Add("Exception.InnerException", e.Exception.InnerException.ToString());
         
        if (e.Exception.Data != null)
       {
          post.Add("Exception.Data", e.Exception.Data.ToString());
        
          if (e.Exception.Data.Values != null)
          {
            post.Add("Exception.Data.Values", e.Exception.Data.Values.ToString());

          }
          
        }
        // As in the other handler, a licence that cannot be loaded only drops the code from the
        // report.
        try
        {
          ZENTEFEN.WIN.LicenseData licenseData = ZENTEFEN.WIN.LicenseData.Load();
          post.Add("codice_farmacia", licenseData.CodeToSend);
        }
        catch
        {
        }
        byte[] responseBytes = req.UploadValues("http://www.vendor.example/error", post);
        Console.WriteLine("\nResponse received was :\n{0}", Encoding.ASCII.GetString(responseBytes));
      }
      catch (Exception e2)
      {
        if (e2 != null)
        {
          Console.WriteLine(e2.ToString());
        }
      }

      // Unlike the other handler, this shows the full exception text, including its stack trace.
      System.Windows.Forms.MessageBox.Show("E' avvenuto un errore irreversibile l'applicazione verra' terminata." + "\n" + "Dati errore: " + e.Exception.ToString(), "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
			Application.Exit();
    }
  }
}
