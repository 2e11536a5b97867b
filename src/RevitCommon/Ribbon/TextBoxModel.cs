/*
 * Holds the serializable settings of a ribbon text box and applies them when Create adds the box
 * to a Revit panel. Create stores both the panel and the resulting TextBox, and RibbonItem then
 * returns that TextBox.
 */
namespace RevitCommon.Ribbon
{
    using Autodesk.Revit.UI;
    using Common;
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class TextBoxModel : RibbonItemModelBase
    {
        string image;
        string promptText;
        bool selectTextOnFocus;
        bool showImageAsButton;
        double width;

        /// <summary>
        /// Defaults are an empty image and prompt, text selected on focus, and image not shown as a
        /// button. Width defaults to 0, which Create treats as keeping the box's default width.
        /// </summary>
        public TextBoxModel()
        {
            this.image = string.Empty;
            this.promptText = string.Empty;
            this.selectTextOnFocus = true;
        }

        public string Image
        {
            get
            {
                return this.image;
            }

            set
            {
                this.image = value;
            }
        }

        public string PromptText
        {
            get
            {
                return this.promptText;
            }

            set
            {
                this.promptText = value;
            }
        }

        public bool SelectTextOnFocus
        {
            get
            {
                return this.selectTextOnFocus;
            }

            set
            {
                this.selectTextOnFocus = value;
            }
        }

        public bool ShowImageAsButton
        {
            get
            {
                return this.showImageAsButton;
            }

            set
            {
                this.showImageAsButton = value;
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }

            set
            {
                this.width = value;
            }
        }

        [XmlIgnore]
        public TextBox TextBox
        {
            get; private set;
        }

        [XmlIgnore]
        public RibbonPanel RibbonPanel
        {
            get; private set;
        }

        [XmlIgnore]
        public override RibbonItem RibbonItem
        {
            get
            {
                return this.TextBox;
            }
        }

        public override RibbonItem Create(RibbonPanel panel)
        {
            panel.AssertNotNull("panel");

            this.RibbonPanel = panel;
            var textBoxData = new TextBoxData(this.Name);
            if (!string.IsNullOrEmpty(this.Image))
            {
                // The image is loaded from a URI made of the inherited resourcePrefix followed by
                // Image. An empty Image skips this step.
                textBoxData.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(resourcePrefix + this.Image));
            }
            this.TextBox = panel.AddItem(textBoxData) as TextBox;
            // Prompt text and width are applied only when set. For example, Width 120 is applied,
            // while the default 0 leaves the width unchanged. The two flags below are always
            // copied.
            if (!string.IsNullOrEmpty(this.PromptText))
            {
                this.TextBox.PromptText = this.PromptText;
            }
            if (this.Width > 0.0)
            {
                this.TextBox.Width = this.Width;
            }
            this.TextBox.SelectTextOnFocus = this.SelectTextOnFocus;
            this.TextBox.ShowImageAsButton = this.ShowImageAsButton;
            return this.TextBox;
        }
    }
}
