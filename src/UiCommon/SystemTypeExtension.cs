/*
 * Markup extension that lets XAML supply a typed bool, int, double or float. Every write-only
 * property stores into one shared field, and ProvideValue returns whichever was set last, or null
 * if none was set.
 */
using System;
using System.Windows.Markup;

namespace UiCommon
{
    /// <summary>
    /// 解决无法使用x:Boolean等类型的问题。
    /// </summary>
    /// https://stackoverflow.com/questions/2755918/how-to-define-a-bool-value-in-xaml
    public class SystemTypeExtension : MarkupExtension
    {
        private object value;
        public bool Bool { set { this.value = value; } }
        public int Int { set { this.value = value; } }
        public double Double { set { this.value = value; } }
        public float Float { set { this.value = value; } }

        public override object ProvideValue(IServiceProvider serviceProvider) => value;
    }
}
