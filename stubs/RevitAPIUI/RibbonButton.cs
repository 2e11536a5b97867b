// Stand-in for the host's Autodesk.Revit.UI.RibbonButton (RevitAPIUI).
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonButton : RibbonItem
    {
        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _image;
        private object _largeImage;

        internal RibbonButton(ButtonData data, Autodesk.Windows.RibbonItem item)
            : base(data, item)
        {
            ItemText = data.Text;
            _image = data.ImageObject;
            _largeImage = data.LargeImageObject;
        }

        public ImageSource Image
        {
            get { return (ImageSource)_image; }
            set { _image = value; }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)_largeImage; }
            set { _largeImage = value; }
        }
    }
}
