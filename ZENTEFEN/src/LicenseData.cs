using System;
using System.IO;
using System.Xml.Serialization;

namespace ZENTEFEN.WIN
{
  public enum TipoControlloChiave { lettura }

  /// <summary>
  /// The licence file as the programs read it: only the code they send with their reports.
  /// </summary>
  public class LicenseData
  {
    public string CodeToSend = "";

    /// <summary>
    /// Reads the licence file; without a file the code is empty, an unreadable file throws.
    /// </summary>
    public static LicenseData Load()
    {
      string file = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZENTEFENLicense.xml";
      if (!File.Exists(file))
      {
        return new LicenseData();
      }
      using (FileStream stream = File.OpenRead(file))
      {
        return (LicenseData)new XmlSerializer(typeof(LicenseData)).Deserialize(stream);
      }
    }

    public static LicenseData Load(TipoControlloChiave tipo)
    {
      return Load();
    }
  }
}
