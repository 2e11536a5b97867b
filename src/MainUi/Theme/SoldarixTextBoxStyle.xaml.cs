/*
 * Keeps a WPF text box limited to numeric entry through a chain of static event handlers, which
 * the instance handlers here and the unsigned-integer and unsigned-double styles share. Key
 * presses are filtered first on PreviewKeyDown. Typed text is then checked as the whole value it
 * would produce, in PreviewTextInput. A paste replaces the whole text, and Return or a zero value
 * selects everything so the next entry overwrites it. Each text handler takes an optional
 * predicate, and null, which this base style passes, lets any text through. The value checks at
 * the end serve as predicates and cap values at seven digits, or at 360 for degrees.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using static RevitCommon.Workspace;

namespace MainUi.Theme
{
    /// <summary>
    /// Interaction logic for SoldarixTextBoxStyle.xaml
    /// </summary>
    public partial class SoldarixTextBoxStyle : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the paired XAML markup into this dictionary.
        /// </summary>
        public SoldarixTextBoxStyle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each This handler forwards to the matching static handler below, and being protected
        /// virtual lets a derived dictionary override one event while the shared logic stays in one
        /// place.
        /// </summary>
        protected virtual void ThisMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StaticMouseDoubleClick(sender, e);
        }

        protected virtual void ThisPreviewKeyDown(object sender, KeyEventArgs e)
        {
            StaticPreviewKeyDown(sender, e);
        }

        protected virtual void ThisPreviewKeyUp(object sender, KeyEventArgs e)
        {
            StaticPreviewKeyUp(sender, e);
        }

        /// <summary>
        /// With a null predicate, Return rejects nothing, and only a lone "-" is turned into "0".
        /// </summary>
        protected virtual void ThisKeyUp(object sender, KeyEventArgs e)
        {
            StaticKeyUp(sender, e, null);
        }

        protected virtual void ThisPreviewTextChanged(object sender, TextChangedEventArgs e)
        {
            StaticPreviewTextChanged(sender, e);
        }

        /// <summary>
        /// With no predicate every typed character is accepted here, so filtering rests on
        /// StaticPreviewKeyDown alone.
        /// </summary>
        protected virtual void ThisPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            StaticPreviewTextInput(sender, e, null);
        }

        /// <summary>
        /// With no predicate any string paste replaces the whole text unchecked.
        /// </summary>
        protected virtual void ThisPasting(object sender, DataObjectPastingEventArgs e)
        {
            StaticPasting(sender, e, null);
        }

        #region general styles logics
        /// <summary>
        /// Selects all text on double-click and marks the event handled so it travels no further up
        /// the element tree.
        /// </summary>
        internal static void StaticMouseDoubleClick(object tb, MouseButtonEventArgs e)
        {
            e.Handled = true;
            (tb as TextBox).SelectAll();
        }

        /// <summary>
        /// Whitelist filter: an allowed key returns with Handled false so the box receives it, and
        /// any other key falls through to the final else and is swallowed. Minus, period and digit
        /// keys pass only with no modifier, so Shift+8 or Ctrl+1 is blocked.
        /// </summary>
        internal static void StaticPreviewKeyDown(object tb, KeyEventArgs e)
        {
            Key key = e.Key;
            ModifierKeys mod = e.KeyboardDevice.Modifiers;

            if (key == Key.Subtract || key == Key.OemMinus || key == Key.Decimal || key == Key.OemPeriod)
            {
                if (mod == ModifierKeys.None)
                {
                    e.Handled = false;
                    return;
                }
            }
            if (key >= Key.D0 && key <= Key.D9)
            {
                if (mod == ModifierKeys.None)
                {
                    e.Handled = false;
                    return;
                }
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                if (mod == ModifierKeys.None)
                {
                    e.Handled = false;
                    return;
                }
            }

            // Delete and Backspace pass with any modifier held.
            if (key == Key.Delete || key == Key.Back)
            {
                e.Handled = false;
                return;
            }

            // Left, Right, Home, End and Return pass, while Up and Down are not listed and so end
            // up swallowed.
            if (key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End || key == Key.Return)
            {
                e.Handled = false;
                return;
            }

            // Ctrl+V, Ctrl+C and Ctrl+A pass so paste, copy and select-all keep working.
            if (key == Key.V || key == Key.C || key == Key.A)
            {
                if (mod == ModifierKeys.Control)
                {
                    e.Handled = false;
                    return;
                }
            }

            // Tab passes with or without Shift so focus can move to the next control.
            if (key == Key.Tab || (key == Key.Tab && mod == ModifierKeys.Shift))
            {
                e.Handled = false;
                return;
            }
            // Escape while the box holds focus is swallowed and RevitWindow.SetForeground is
            // called; when the box is unfocused, Escape leaves Handled as it was.
            if (key == Key.Escape)
            {
                if ((tb as TextBox).IsFocused || (tb as TextBox).IsKeyboardFocused)
                {
                    e.Handled = true;
                    RevitWindow.SetForeground();
                }
            }
            else
            {
                // Every key not matched above, such as letters, Space or Up, is blocked here.
                e.Handled = true;
            }
        }

        /// <summary>
        /// On key release, arrow keys pressed without modifiers and Escape are marked handled so
        /// their key-up goes no further; other keys are untouched.
        /// </summary>
        internal static void StaticPreviewKeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            ModifierKeys mod = e.KeyboardDevice.Modifiers;

            if (mod == ModifierKeys.None)
            {
                if (key == Key.Up || key == Key.Down || key == Key.Left || key == Key.Right)
                {
                    e.Handled = true;
                    return;
                }
            }
            if (key == Key.Escape)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only string data is used: a string that passes the predicate, or any string when it is
        /// null, becomes the entire Text, replacing the current content and selection rather than
        /// inserting at the caret. The command is always cancelled, accepted or not, so the default
        /// paste never inserts the text as well.
        /// </summary>
        internal static void StaticPasting(object sender, DataObjectPastingEventArgs e, Predicate<string> predCheckText)
        {
            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                string text = (string)e.DataObject.GetData(typeof(System.String));
                if (predCheckText == null || predCheckText(text) == true)
                {
                    TextBox ptb = (TextBox)sender;
                    ptb.Text = text;
                }
            }
            e.CancelCommand();
        }

        /// <summary>
        /// Judges the text as it would read after the keystroke: the selection is removed and the
        /// typed text is inserted at its start. For example, Text "12.5" with "." selected (start
        /// 2, length 1) and "7" typed gives "1275". A lone "-" is always let through so a negative
        /// value can be started before any digit.
        /// </summary>
        internal static void StaticPreviewTextInput(object sender, TextCompositionEventArgs e, Predicate<string> predCheckText)
        {
            TextBox tb = (TextBox)sender;

            string newText = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
            newText = newText.Insert(tb.SelectionStart, e.Text);
            if (predCheckText == null || predCheckText(newText) == true || newText.Equals("-"))
            {
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// When the text parses as zero and does not begin with '-', for example "0" or "00", all
        /// of it is selected so the next keystroke overwrites it; "-0" is left alone so a negative
        /// number can be built from it.
        /// </summary>
        internal static void StaticPreviewTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (double.TryParse(tb.Text, out double d) && d == 0 && tb.Text.IndexOf('-') != 0)
                {
                    tb.SelectAll();
                }
            }
        }

        /// <summary>
        /// On Return a lone "-" is replaced by "0". Because TextBox.Text bindings push to their
        /// source on lost focus by default, UpdateSource writes the "0" through at once. No other
        /// text is changed here, and Return always ends with all text selected.
        /// </summary>
        internal static void StaticKeyUp(object sender, KeyEventArgs e, Predicate<string> predCheckText)
        {
            if (sender is TextBox tb)
            {
                if (e.Key == Key.Return)
                {
                    if (predCheckText == null || predCheckText(tb.Text) == true || tb.Text.Equals("-"))
                    {
                        if (tb.Text.Equals("-"))
                        {
                            tb.Text = "0";

                            //broadcast text property changed
                            var bindingExpression = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);
                            bindingExpression?.UpdateSource();
                        }
                    }
                    tb.SelectAll();
                }
            }
        }
        #endregion

        #region value checks
        /// <summary>
        /// Accepts whole numbers from -9999999 to 9999999 inclusive; blank text, or anything
        /// int.TryParse rejects such as "1.5", gives false.
        /// </summary>
        internal static bool IsInt(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return false;
            if (!int.TryParse(str, out int res)) return false;
            if (res > 9999999 || res < -9999999)
                return false;
            return true;
        }

        /// <summary>
        /// Accepts 1 to 9999999; parsing as uint makes "-3" fail, and "0" fails the lower bound.
        /// </summary>
        internal static bool IsNatural(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (!uint.TryParse(str, out uint res))
                return false;
            if (res < 1)
                return false;
            if (res > 9999999)
                return false;
            return true;
        }

        /// <summary>
        /// Accepts any parseable number whose magnitude is at most 9999999, so "-12.5" is true and
        /// "10000000" is false.
        /// </summary>
        internal static bool IsDouble(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (!double.TryParse(str, out double res))
                return false;
            if (Math.Abs(res) > 9999999)
                return false;
            return true;
        }

        /// <summary>
        /// Same as IsDouble but with zero as the lower bound, so "0" passes and "-0.1" fails.
        /// </summary>
        internal static bool IsNonNegative(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (!double.TryParse(str, out double res))
                return false;
            if (res < 0)
                return false;
            if (res > 9999999)
                return false;
            return true;
        }

        /// <summary>
        /// Accepts angles from -360 to 360 inclusive, so "360" passes and "360.5" fails.
        /// </summary>
        internal static bool IsDegree(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            if (!double.TryParse(str, out double res))
                return false;
            if (Math.Abs(res) > 360)
                return false;
            return true;
        }
        #endregion
    }
}
