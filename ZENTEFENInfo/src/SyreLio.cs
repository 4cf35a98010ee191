using System.Windows.Forms;

namespace QuaroTix
{
  /// <summary>
  /// The main window of ZENTEFENInfo.
  /// </summary>
  public class SyreLio : Form
  {
    public SyreLio()
    {
      Text = ProductName;
    }
  }
}
