// Stand-in for Infralution.Localization.Wpf (not served): the UI culture of the program and its change event.
using System;
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    public static class CultureManager
    {
        private static CultureInfo uiCulture;

        /// <summary>
        /// Raised after the UI culture changed, so that cached texts are read again.
        /// </summary>
        public static event EventHandler UICultureChanged;

        /// <summary>
        /// The culture set last, else the calling thread's UI culture; setting it sets the calling thread's UI culture.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return uiCulture ?? Thread.CurrentThread.CurrentUICulture; }
            set
            {
                uiCulture = value ?? throw new ArgumentNullException(nameof(value));
                Thread.CurrentThread.CurrentUICulture = value;
                UICultureChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
