using System.Windows.Controls;

namespace RalneRa.Common.UI
{
    public class UserControlBase : UserControl
    {
        public UserControlBase()
        {
            WpfHelper.EnsureApplication();
        }
    }
}
