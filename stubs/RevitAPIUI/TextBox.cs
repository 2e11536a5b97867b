// Stand-in for the host's Autodesk.Revit.UI.TextBox (RevitAPIUI).
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class TextBox : RibbonItem
    {
        internal TextBox(TextBoxData data, Autodesk.Windows.RibbonItem item)
            : base(data, item)
        {
            _image = data.ImageObject;
        }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _image;

        public ImageSource Image
        {
            get { return (ImageSource)_image; }
            set { _image = value; }
        }

        public string PromptText { get; set; }

        public double Width { get; set; }

        public bool SelectTextOnFocus { get; set; }

        public bool ShowImageAsButton { get; set; }
    }
}
