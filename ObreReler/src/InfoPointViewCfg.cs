/*
 * Holds display settings and stores them as gzip-compressed XML under the local application data
 * folder, with one file per multivideo suffix appended to the standard path. The constructors that
 * take a multivideo string set CfgFileV2 to that path, Save writes the object's public fields
 * there, and the static Load reads them back from the same path. Load returns null when the file
 * is missing or can't be deserialized.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.IO.Compression;

namespace QuaroTix
{
    public class InfoPointViewCfg
    {
        public string DefaultDir = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        public bool InputCodice;
        public bool InputCeliaci;
        public bool CheckImmagini;
        /// <summary>
        /// The parameterless constructor keeps this unsuffixed path; XmlSerializer uses that
        /// constructor, then overwrites this field with the saved value.
        /// </summary>
        public string CfgFileV2 = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\QuaroTixViewCfg.xml";
        public static string Cfg_file_std = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\QuaroTixViewCfg.xml";
        public string Multivideo = "";
        public int screenNum;
        public int NumPassi = 10;
        public int IntervalloPassi = 100;
        public struct time
        {
            public int HH;
            public int MM;
            public bool Abilitato;
        }
        /// <summary>
        /// Fourteen entries by default; deserializing replaces the array with one of the saved
        /// length.
        /// </summary>
        public time[] Spegnimento = new time[14];

        public int Secondi_visualizzazione_prodotto = 10;
        public bool FedeMo = false;
        public string fedemo_link = "";

        public InfoPointViewCfg()
        {
        }
        
        public InfoPointViewCfg(string multivideo)
        {
            // multivideo must not be null, or Contains throws.
            if (multivideo.Contains("fedemo")) FedeMo = true;
            Multivideo = multivideo;
            // Load looks only at Cfg_file_std + multivideo, so pass the same suffix to find this
            // file; for example, "2" gives "...\QuaroTixViewCfg.xml2".
            CfgFileV2 = Cfg_file_std + multivideo;
        }

        public InfoPointViewCfg(bool inputCeliaci, bool inputCodice, bool checkImmagini, string defaultDir,string multivideo)
        {            
            InputCeliaci = inputCeliaci;
            InputCodice = inputCodice;
            CheckImmagini = checkImmagini;
            DefaultDir = defaultDir;
            CfgFileV2 = Cfg_file_std + multivideo;
            Multivideo = multivideo;
        }


        public void Save()
        {
            XmlSerializer mySerializer = new XmlSerializer(typeof(InfoPointViewCfg));
            BinaryWriter bw = new BinaryWriter(File.Open(CfgFileV2, FileMode.Create));
            GZipStream zipStream = new GZipStream(bw.BaseStream, CompressionMode.Compress);
            mySerializer.Serialize(zipStream, this);
            // Closing the gzip stream writes the compressed trailer and, by default, also closes
            // the underlying file.
            zipStream.Close();
        }

        public static InfoPointViewCfg Load(string multivideo)
        {
            InfoPointViewCfg cfg = null;
            if (File.Exists(Cfg_file_std + multivideo))
            {
                BinaryReader br = new BinaryReader(File.Open(Cfg_file_std + multivideo, FileMode.Open));
                GZipStream zipStream = new GZipStream(br.BaseStream, CompressionMode.Decompress);
                XmlSerializer mySerializer = new XmlSerializer(typeof(InfoPointViewCfg));

                try
                {
                    cfg = (InfoPointViewCfg)mySerializer.Deserialize(zipStream);
                }
                catch
                {
                    // A corrupt or incompatible file gives null, the same as a missing one, so
                    // callers must handle null.
                    cfg = null;
                }

                zipStream.Close();
                br.Close();
            }

            return cfg;
        }
    }
    
}
