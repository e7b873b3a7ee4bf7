using System.Linq;
using System.Windows;

namespace RENVAREX.Bridge.Extensions.ExtensionControlLibrary
{
    public static class UIHelper
    {
        /// <summary>
        /// True when a window of type T is open in this application. When a name is given, the
        /// window's Name must match it as well.
        /// </summary>
        public static bool IsWindowOpen<T>(string name) where T : Window
        {
            return string.IsNullOrEmpty(name)
                ? Application.Current.Windows.OfType<T>().Any()
                : Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name));
        }
    }
}
