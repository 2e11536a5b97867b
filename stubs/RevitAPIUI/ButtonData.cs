// Stand-in for the host's Autodesk.Revit.UI.ButtonData (RevitAPIUI).
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _image;

        internal object ImageObject => _image;

        public ImageSource Image
        {
            get { return (ImageSource)_image; }
            set { _image = value; }
        }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _largeImage;

        internal object LargeImageObject => _largeImage;

        public ImageSource LargeImage
        {
            get { return (ImageSource)_largeImage; }
            set { _largeImage = value; }
        }
    }
}
