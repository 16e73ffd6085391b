/*
 * Holds delegate types and ready-made delegate fields that set one WPF property (text, visibility,
 * colour, checked state or enabled state) on any number of elements in one call. Each delegate
 * takes the value first and then a params array of elements, so callers can pass a plain comma
 * list through the static fields. Only the visibility setter goes through the application
 * dispatcher. The others touch the controls directly and must run on the UI thread, since WPF
 * controls throw when they are used from another thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace _5580_Signal_Conditioner.Utils
{
    public static class Dels
    {
        /// <summary>
        /// The params on the delegate is what allows a comma list through setTextBlockText;
        /// TextBlockTextSetter and TextBoxTextSetter themselves take a plain array, so a direct
        /// call needs an array.
        /// </summary>
        public delegate void TextBlockTextSetterDel(string setText, params TextBlock[] args);
        internal delegate void TextBoxTextSetterDel(string setText, params TextBox[] args);
        internal delegate void UIVisSetterDel(Visibility visOption, params FrameworkElement[] args);
        internal delegate void UIForegroundAndBackgroundColorSetterDel(Brush brushColor, params Control[] args);
        internal delegate void ButtonCheckSetterDel(bool checkOption, params ButtonBase[] args);
        internal delegate void TextBlockForegroundColorSetterDel(Brush brushColor, params TextBlock[] args);
        internal delegate void UIEnabledSetterDel(bool enable, params Control[] args);

        internal static readonly TextBlockTextSetterDel setTextBlockText = TextBlockTextSetter;
        internal static readonly TextBoxTextSetterDel setTextBoxText = TextBoxTextSetter;
        internal static readonly UIVisSetterDel setUIVisibility = UIVisSetter;
        /// <summary>
        /// The foreground and background fields share one delegate type that takes Control
        /// elements; TextBlock is not a Control, so it has its own foreground delegate in
        /// setTextBlockForeground.
        /// </summary>
        internal static readonly UIForegroundAndBackgroundColorSetterDel setUIForeground = UIForegroundColorSetter;
        internal static readonly UIForegroundAndBackgroundColorSetterDel setUIBackground = UIBackgroundColorSetter;
        internal static readonly TextBlockForegroundColorSetterDel setTextBlockForeground = TextBlockForegroundColorSetter;
        internal static readonly UIEnabledSetterDel setUIEnabledStatus = UIEnabledSetter;
        internal static readonly ButtonCheckSetterDel setCheckboxCheckStatus = CheckBoxCheckSetter;
        internal static readonly ButtonCheckSetterDel setRadioButtonCheckStatus = RadioButtonCheckSetter;

        public static void TextBlockTextSetter(string setText, TextBlock[] args)
        {
            foreach (TextBlock textBlock in args)
            {
                textBlock.Text = setText;
            }
        }

        internal static void TextBoxTextSetter(string setText, TextBox[] args)
        {
            foreach (TextBox textBox in args)
            {
                textBox.Text = setText;
            }
        }

        internal static void UIVisSetter(Visibility visOption, params FrameworkElement[] args)
        {
            // Dispatcher.Invoke runs the loop on the UI thread and returns only after it has
            // finished, so this setter can be called from any thread.
            Application.Current.Dispatcher.Invoke(
                delegate
                {
                    foreach (FrameworkElement element in args)
                    {
                        element.Visibility = visOption;
                    }
                }
            );
        }

        internal static void CheckBoxCheckSetter(bool checkOption, params ButtonBase[] args)
        {
            // The foreach casts each ButtonBase to CheckBox, so any other button type throws
            // InvalidCastException at that element, after the earlier elements have already been
            // set.
            foreach (CheckBox button in args)
            {
                button.IsChecked = checkOption;
            }
        }

        internal static void RadioButtonCheckSetter(bool checkOption, params ButtonBase[] args)
        {
            // Same cast rule as CheckBoxCheckSetter, here with RadioButton.
            foreach (RadioButton button in args)
            {
                button.IsChecked = checkOption;
            }
        }

        internal static void UIForegroundColorSetter(Brush brushColor, params Control[] args)
        {
            foreach (Control element in args)
            {
                element.Foreground = brushColor;
            }
        }

        internal static void UIBackgroundColorSetter(Brush brushColor, params Control[] args)
        {
            foreach (Control element in args)
            {
                element.Background = brushColor;
            }
        }

        internal static void TextBlockForegroundColorSetter(Brush brushColor, params TextBlock[] args)
        {
            foreach (TextBlock element in args)
            {
                element.Foreground = brushColor;
            }
        }

        internal static void UIEnabledSetter(bool enable, params Control[] args)
        {
            foreach (Control textBox in args)
            {
                textBox.IsEnabled = enable;
            }
        }
    }
}
