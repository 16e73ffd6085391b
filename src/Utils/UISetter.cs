/*
 * Turns colour strings into SolidColorBrush objects through WPF's BrushConverter and keeps the
 * app's colour strings as constants.
 */
using System.Windows.Media;

namespace _5580_Signal_Conditioner.Utils
{
    public static class UISetter
    {
        public static SolidColorBrush SetColor(string color)
        {
            return (SolidColorBrush)new BrushConverter().ConvertFrom(color);
        }

        public struct UIColors
        {
            public const string GREEN = "#53d453";
            public const string RED = "#f51b1b";
            public const string DIMGRAY = "#696969";
            public const string METRIXYELLOW = "#f5ca58";
            /// <summary>
            /// Eight-digit values use the #AARRGGBB form, where the first two digits are alpha and
            /// FF means fully opaque.
            /// </summary>
            public const string LAVENDER = "#FFABABD3";
            public const string GAINSBORO = "#FFDCDCDC";
        }
    }
}
