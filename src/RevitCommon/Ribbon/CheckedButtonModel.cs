/*
 * Two-state push button model. Checked, which defaults to true, chooses between the normal text
 * and images and their Unchecked counterparts, and each counterpart falls back to the normal value
 * when it is empty. Create builds the Revit button in whichever state is current. SetChecked later
 * flips the state and repaints the created PushButton, so Create must run before SetChecked.
 */
using Autodesk.Revit.UI;
using Common;
using NLog;
using System;
using System.Xml.Serialization;

namespace RevitCommon.Ribbon
{
    /// <summary>
    /// 可检查类型的按钮
    /// </summary>
    [Serializable]
    public class CheckedButtonModel : PushButtonModel
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        [XmlAttribute]
        public bool Checked { get; set; } = true;

        /// <summary>
        /// Unchecked状态下显示的文本
        /// </summary>
        public string UncheckedText { get; set; } = string.Empty;

        /// <summary>
        /// Resolves the caption for the current state. For example, with Checked false, Text "On"
        /// and UncheckedText "", it still returns "On". GetImage and GetLargeImage follow the same
        /// rule.
        /// </summary>
        public string GetText()
        {
            if (Checked)
            {
                return Text;
            }
            else
            {
                if (!UncheckedText.IsNullOrEmpty())
                {
                    return UncheckedText;
                }
                return Text;
            }
        }

        /// <summary>
        /// Unchecked状态下的按钮图片资源
        /// </summary>
        public string UncheckedImage { get; set; } = string.Empty;

        public string GetImage()
        {
            if (Checked)
            {
                return Image;
            }
            else
            {
                if (!UncheckedImage.IsNullOrEmpty())
                {
                    return UncheckedImage;
                }

                return Image;
            }
        }

        /// <summary>
        /// Unchecked状态下按钮的大型图片资源
        /// </summary>
        public string UncheckedLargeImage { get; set; } = string.Empty;

        public string GetLargeImage()
        {
            if (Checked)
            {
                return LargeImage;
            }
            else
            {
                if (!UncheckedLargeImage.IsNullOrEmpty())
                {
                    return UncheckedLargeImage;
                }

                return LargeImage;
            }
        }

        /// <summary>
        /// 自身属性的补充
        /// </summary>
        public override void SelfModify()
        {
            base.SelfModify();

            // Runs after base.SelfModify, so Text has already been filled from Name. Each empty
            // unchecked value then copies its checked counterpart, and both states look the same
            // unless they are configured otherwise.
            if (UncheckedText.IsNullOrEmpty())
            {
                UncheckedText = Text;
            }

            if (UncheckedImage.IsNullOrEmpty())
            {
                UncheckedImage = Image;
            }

            if (UncheckedLargeImage.IsNullOrEmpty())
            {
                UncheckedLargeImage = LargeImage;
            }
        }

        /// <summary>
        /// 创建Revit的RibbonButton
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        public override RibbonItem Create(RibbonPanel panel)
        {
            panel.AssertNotNull("panel");

            // Text and images are taken for the current Checked value, so a model loaded with
            // Checked false appears in its unchecked form from the start.
            string text = GetText();

            // 特殊实现，为了在测试的时候使用DLL的入口程序
            string assembly = GetAssemblyName();

            // 不能使用AssembleFile属性，会抛出异常
            var data = new PushButtonData(Name, text, assembly, ClassName)
            {
                AvailabilityClassName = ClassName
            };

            data.ToolTip = ToolTip;
            data.LongDescription = LongDescription;
            string image = GetImage();
            string largeImage = GetLargeImage();

            // Image names are joined onto resourcePrefix as RelativeOrAbsolute URIs. An empty name
            // leaves that image unset instead of building a URI.
            if (string.IsNullOrEmpty(image) == false)
            {
                data.Image = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + image, System.UriKind.RelativeOrAbsolute));
            }

            if (string.IsNullOrEmpty(largeImage) == false)
            {
                data.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + largeImage, System.UriKind.RelativeOrAbsolute));
            }

            // 使用指定的提示
            data.ToolTipImage = GetTootipImageSource();

            PushButton button = panel.AddItem(data) as PushButton;

            // The Id is composed only when PanelModel yields its target. For example, panel Id
            // "Tools" and Name "Check" give "CustomCtrl_%Tools%Check"; otherwise Id keeps its
            // previous value.
            if (PanelModel.TryGetTarget(out var target))
            {
                var id = "CustomCtrl_%" + target.Id + "%" + Name;
                Id = id;
            }

            // The panel and button are stored before the help and tooltip calls below, and
            // PushButton is the object that SetChecked later updates.
            RibbonPanel = panel;
            PushButton = button;

            SetContextualHelp();
            FurtherSetRibbonTooTip();

            return PushButton;
        }

        /// <summary>
        /// Sets Checked and then pushes the resolved caption and images to the live button;
        /// PushButton stays null until Create has run. A blank resolved image name leaves the
        /// button's current image in place.
        /// </summary>
        public void SetChecked(bool isChecked)
        {
            Checked = isChecked;

            // 设置显示文本
            PushButton.ItemText = GetText();

            // 设置当前状态的图片资源
            string image = GetImage();

            if (!string.IsNullOrWhiteSpace(image))
            {
                PushButton.Image = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + image, System.UriKind.RelativeOrAbsolute));
            }

            // 设置当前状态的大型图片资源
            string largeImage = GetLargeImage();
            if (!string.IsNullOrWhiteSpace(largeImage))
            {
                PushButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + largeImage, System.UriKind.RelativeOrAbsolute));
            }
        }
    }
}
