using System.Windows.Forms;

namespace QuaroTix
{
  /// <summary>
  /// About box of ObreReler; Program reads its ProductName.
  /// </summary>
  public class AboutZENTEFEN : Form
  {
  }
}
