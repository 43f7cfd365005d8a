using System.Windows;

namespace RalneRa.Common.UI
{
    public static class WpfHelper
    {
        internal static void EnsureApplication()
        {
            if (Application.Current == null)
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        }

        public static void EnsureStylesLoaded(Window window)
        {
            EnsureApplication();
        }
    }
}
