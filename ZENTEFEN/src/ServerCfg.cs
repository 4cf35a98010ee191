using System;
using System.IO;
using System.Xml.Serialization;

namespace ZENTEFEN.WIN
{
  /// <summary>
  /// The saved address of the product server, edited in Form_conf.
  /// </summary>
  public class ServerCfg
  {
    public string ServerLocale = "";
    public string PortaLocale = "";

    static string CfgFile
    {
      get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ZENTEFENServerCfg.xml"; }
    }

    /// <summary>
    /// Returns null when nothing is saved.
    /// </summary>
    public static ServerCfg Load()
    {
      if (!File.Exists(CfgFile))
      {
        return null;
      }
      using (FileStream stream = File.OpenRead(CfgFile))
      {
        return (ServerCfg)new XmlSerializer(typeof(ServerCfg)).Deserialize(stream);
      }
    }

    public void Save()
    {
      using (FileStream stream = File.Create(CfgFile))
      {
        new XmlSerializer(typeof(ServerCfg)).Serialize(stream, this);
      }
    }
  }
}
