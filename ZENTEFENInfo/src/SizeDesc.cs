/*
 * Pairs a drawing size with a text description in two public fields set by the constructor.
 */
using System.Windows.Forms;
using ZENTEFEN.WIN;
using System.Security.AccessControl;

namespace QuaroTix
{
  public class SizeDesc
  {
    public System.Drawing.Size sz;
    public string desc;
    public SizeDesc(System.Drawing.Size sz, string desc)
    {
      this.sz = sz;
      this.desc = desc;
    }
  }
}
