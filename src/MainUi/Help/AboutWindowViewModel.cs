using GalaSoft.MvvmLight;

namespace MainUi.Help
{
    public class AboutWindowViewModel : ViewModelBase
    {
        public AboutWindowViewModel ()
        {
        }

        /// <summary>
        /// Read-only and computed on each access, so the binding shows whatever AppInfo reports.
        /// </summary>
        public string Version => AppContext.AppInfo.ProductVersion;

        public string CopyRight
            => $"Copyright © 2018-{System.DateTime.Now.Year} Example Corp.";
    }
}
