/*
 * Subclasses AxHost to reach its protected static GetIPictureDispFromPicture, turning a drawing
 * Image into an OLE IPictureDisp.
 */
using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace RalneRa.XLL
{
  public class MyHost : AxHost
  {
    public MyHost() : base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
    {
    }

    public static IPictureDisp GetIPictureDispFromPicture(Image image)
    {
      return (IPictureDisp) AxHost.GetIPictureDispFromPicture(image);
    }
  }
}
