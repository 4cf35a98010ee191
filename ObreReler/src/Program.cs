/*
 * Starts the desktop application: it installs process-wide error handlers, loads the view
 * settings, picks an optional video file from the command line, optionally opens a server
 * connection, and then runs the main form. Main loops so that a failed server setup can show the
 * configuration dialog and try again, with the flags cicla and dlg_conf driving that retry. Both
 * error handlers post the exception details as form fields to a remote endpoint, add a license
 * code when one can be read, then show an error box and end the application.
 */
using System;
using System.Windows.Forms;
using ZENTEFEN.WIN;
using System.IO;
using ZENTEFEN;

namespace QuaroTix {
  static class Program {
    /// <summary>
    /// Punto di ingresso principale dell'applicazione.
    /// </summary>
    [STAThread]
    static void Main(string[] args) {
      // The handlers are hooked before any window exists, because SetUnhandledExceptionMode throws
      // if it is called after the first control is created. With CatchException, UI-thread
      // exceptions go to Application_ThreadException, while exceptions on other threads reach
      // CurrentDomain_UnhandledException.
      Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.DoEvents();

      InfoPointViewCfg cfg = null;
      // With -m, the second argument is a settings path: Load reads it, and when it returns null a
      // fresh settings object bound to that path is made.
      if (args.Length != 0) {
        if (args[0] == "-m") { 
           cfg = InfoPointViewCfg.Load(args[1]);
           if (cfg == null) {
             cfg = new InfoPointViewCfg(args[1]);
           }
        }
      }

      // Without -m, or when nothing came of it, settings are loaded with an empty path, again
      // falling back to a new object.
      if (cfg == null) {
        cfg = InfoPointViewCfg.Load(""); //carico le impostazioni
        if (cfg == null) {
          cfg = new InfoPointViewCfg("");
        }
      }

      Form_conf frm_conf = new Form_conf();
      AboutZENTEFEN au = new AboutZENTEFEN();
      zentefen zentefen;
      bool cicla = true,
           dlg_conf = false;
      string file_video = "";

      string prodName = au.ProductName;
      // Each pass either runs the main form and ends the loop, or, after a failed server setup,
      // sets dlg_conf so the next pass first shows the configuration dialog.
      while (cicla) {
        if (dlg_conf) {
          frm_conf.ShowDialogInizio();
          // Ok ends the loop without running the main form, since continue rechecks cicla, which
          // is now false. Cambio runs the setup again in this same pass, while No starts a new
          // pass that goes straight to the setup without the dialog.
          if (frm_conf.ret_type == btnClicked.Ok) {
            cicla = false;
            dlg_conf = false;
            continue;
          } else if (frm_conf.ret_type == btnClicked.Cambio) {
            cicla = true;
            dlg_conf = false;
          } else if (frm_conf.ret_type == btnClicked.No) {
            dlg_conf = false;
            continue;
          }
        }
        try {
          // The argument count picks the video file. A count of 0 or 2 (-m and its path) means no
          // file, and 3 means the third argument, after -m and the path. Any other count takes the
          // first argument. The file is kept only if it exists, so file_video otherwise stays
          // empty.
          if (args.Length == 0 || args.Length == 2) { //non c'è un file video da aprire o ci sono impostazioni
          } else if (args.Length == 3) { //devo leggere un file video da riga di comando
            if (File.Exists(args[2])) {
              file_video = args[2];
            }
          } else { //devo leggere un file video da riga di comando
            if (File.Exists(args[0])) {
              file_video = args[0];
            }
          }
          SplashScreen.ShowSplashScreen(prodName);
          // The server connection is only opened when both server and port are set and at least
          // one feature needs lookups; otherwise Form1 gets a null zentefen.
          if (frm_conf.cfg.ServerLocale != "" &&
              frm_conf.cfg.PortaLocale!="") { //connessione di tipo stand_alone
            // Server and port come from the dialog's settings, while the feature flags come from
            // cfg loaded above.
            if (cfg.CheckImmagini || cfg.InputCodice || cfg.InputCeliaci) {
              zentefen = win_zentefen.LoadFromSettings(frm_conf.cfg, prodName);
              if (zentefen != null) {
                bool conOpen;
                // An IOException while opening becomes a false result with its message stored in
                // err_msg, so it takes the same failure path as a refused connection.
                try {
                  conOpen = zentefen.ConOpen();
                } catch (IOException ex) {
                  conOpen = false;
                  zentefen.err_msg = ex.Message;
                }
                if (conOpen) {
                  zentefen.SetTimeout();
                  // Setup runs in a fixed order, each step only if the previous one succeeded:
                  // open the connection, set the timeout, open archive 1, open table 0, then read
                  // the region. Any failure shows err_msg, drops the object, asks for the
                  // configuration dialog, waits for the splash screen to reach full opacity before
                  // closing it, and starts a new pass.
                  if (zentefen.ArcOpen(1)) {
                    if (zentefen.TabOpen(0)) {
                      if (zentefen.TabGetRegion()) {
                      } else {                        
                        MessageBox.Show(zentefen.err_msg, prodName + " ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Warning); cicla = true; dlg_conf = true; zentefen.ConClose(); zentefen = null; while (SplashScreen.GetOpacity() != 1.0) { System.Threading.Thread.Sleep(100); }; SplashScreen.CloseForm();
                        continue;
                      }
                    } else {
                      MessageBox.Show(zentefen.err_msg, prodName + " ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Warning); cicla = true; dlg_conf = true; zentefen.ConClose(); zentefen = null; while (SplashScreen.GetOpacity() != 1.0) { System.Threading.Thread.Sleep(100); }; SplashScreen.CloseForm();
                      continue;
                    }
                  } else {
                    MessageBox.Show(zentefen.err_msg, prodName + " ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Warning); cicla = true; dlg_conf = true; zentefen.ConClose(); zentefen = null; while (SplashScreen.GetOpacity() != 1.0) { System.Threading.Thread.Sleep(100); }; SplashScreen.CloseForm();
                    continue;
                  }
                } else {
                  // The connection never opened on this path, so ConClose is not called.
                  MessageBox.Show(zentefen.err_msg, prodName + " ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Warning); zentefen = null; cicla = true; dlg_conf = true; while (SplashScreen.GetOpacity() != 1.0) { System.Threading.Thread.Sleep(100); }; SplashScreen.CloseForm();
                  continue;
                }
              } else {
                zentefen = null;
              }
            } else {
              zentefen = null;
            }            
          } else {
            zentefen = null;
          }
          // Application.Run blocks until Form1 closes. The form gets a null zentefen whenever no
          // connection was set up, and once the form closes the loop ends.
          Application.Run(new Form1(zentefen, cfg,prodName,file_video));
          cicla = false;
        } catch (IOException) {
          // An IOException escaping the setup or the form shows a communication error and ends the
          // loop without retrying.
          MessageBox.Show("Errore di comunicazione con il server.", prodName + "ERRORE", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          cicla = false;
        } catch (Exception ex) {
          MessageBox.Show(prodName + " Errore:" + ex.Message + "\nRiavviare l'applicazione.");
          cicla = false;
        }
      }
     }
     /// <summary>
     /// Reports a fatal exception from any thread. The fields are collected first, and the license
     /// code is added only if it loads. Each optional step swallows its own failure so the report
     /// can still be sent.
     /// </summary>
     static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
       Exception ex = (Exception)e.ExceptionObject;
       try {
         System.Net.WebClient client = new System.Net.WebClient();

         System.Collections.Specialized.NameValueCollection reqparm = new System.Collections.Specialized.NameValueCollection();
         reqparm.Add("program", "ObreReler");
         reqparm.Add("Exception", e.ExceptionObject.ToString());
         reqparm.Add("Message", ex.Message);
         reqparm.Add("StackTrace", ex.StackTrace);
         try {
           Console.WriteLine(e.ExceptionObject.ToString());
         } catch {
         }
         try {
           
           reqparm.Add("StackTrace", ex.Source);
         } catch {
         }
         try {
          ZENTEFEN.WIN.LicenseData licenseData = ZENTEFEN.WIN.LicenseData.Load(TipoControlloChiave.lettura);
          reqparm.Add("codice_farmacia", licenseData.CodeToSend);         

         } catch {
         }
         // UploadValues sends the fields as a form-encoded POST and blocks until the reply
         // arrives, which is decoded as ASCII and printed. A failure of the report is written to
         // the console instead, and the code goes on to the message box and exit below.
         byte[] responsebytes = client.UploadValues("http://www.errorreport.example/error", reqparm);
         Console.WriteLine("\nResponse received was :\n{0}",
           System.Text.Encoding.ASCII.GetString(responsebytes));

       } catch (Exception exc) {
         if (exc != null) {
           Console.WriteLine(exc.ToString());
         }
       }
       MessageBox.Show("E' avvenuto un errore irreversibile l'applicazione verra' terminata.\nDati errore: " + ex.Message, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
       Application.Exit(new System.ComponentModel.CancelEventArgs(false));
     }

     /// <summary>
     /// Reports an exception from the UI thread, adding only the properties that are not null, then
     /// shows the full exception text and exits.
     /// </summary>
     static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
       try {
         System.Net.WebClient client = new System.Net.WebClient();

         System.Collections.Specialized.NameValueCollection reqparm = new System.Collections.Specialized.NameValueCollection();
         reqparm.Add("program", "ObreReler");
         if (e.Exception.Source != null) {
           reqparm.Add("Exception.Source", e.Exception.Source);
         }
         if (e.Exception.Message != null) {
           reqparm.Add("Exception.Message", e.Exception.Message);
         }
         if (e.Exception.StackTrace != null) {
           reqparm.Add("Exception.StackTrace", e.Exception.StackTrace);
         }
         if (e.Exception.TargetSite != null) {           
          reqparm.Add("Exception.TargetSite", e.Exception.TargetSite.ToString());
         }
         if (e.Exception.InnerException != null) {         
           reqparm.Add("Exception.InnerException", e.Exception.InnerException.ToString());
         }
         if (e.Exception.Data != null) { 
           reqparm.Add("Exception.Data", e.Exception.Data.ToString());
           if (e.Exception.Data.Values != null) {
             reqparm.Add("Exception.Data.Values", e.Exception.Data.Values.ToString());
           }
         }
        // The license code is optional. If it cannot be loaded, the report is sent without it.
        try {
          ZENTEFEN.WIN.LicenseData licenseData = ZENTEFEN.WIN.LicenseData.Load(TipoControlloChiave.lettura);
          reqparm.Add("codice_farmacia", licenseData.CodeToSend);

        } catch {
        }
         byte[] responsebytes = client.UploadValues("http://www.errorreport.example/error", reqparm);
         Console.WriteLine("\nResponse received was :\n{0}",
           System.Text.Encoding.ASCII.GetString(responsebytes));

       } catch  (Exception exc) {
         if (exc != null) {
           Console.WriteLine(exc.ToString());
         }
       }
       MessageBox.Show("E' avvenuto un errore irreversibile l'applicazione verra' terminata.\nDati errore: "+e.Exception.ToString(), "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
       Application.Exit();
    }

  }
}
