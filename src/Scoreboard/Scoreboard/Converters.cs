/*
 * Three one-way binding converters decide how a player's label looks by comparing the bound value,
 * the current player's number, with the converter parameter, that label's player number. Each
 * parses both sides as integers. On a match it returns the emphasised style: bold, size 26 or
 * black text. Otherwise it returns none, size 20 or gray. Each exposes a shared Instance so markup
 * can reference one object instead of creating its own.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Scoreboard
{
    public class CurrentPlayerFontAttributesConverter : IValueConverter
    {
        public CurrentPlayerFontAttributesConverter() { }

        public static CurrentPlayerFontAttributesConverter Instance { get; } = new CurrentPlayerFontAttributesConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int currentPlayer = 0;
            int player        = 0;

            // TryParse leaves the result at 0 when the text is not an integer, so two unparsable
            // inputs compare equal and count as the current player. For example, value 2 with
            // parameter "2" gives Bold, and with parameter "1" gives None.
            int.TryParse(value.ToString(), out currentPlayer);
            int.TryParse(parameter.ToString(), out player);

            if (currentPlayer == player)
            {
                // Current player
                return FontAttributes.Bold;
            }
            else
            {
                // Not the current player
                return FontAttributes.None;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A font style cannot be turned back into a player number, so this returns null and
            // only source-to-target bindings are supported.
            return null;
        }
    }

    public class CurrentPlayerFontSizeConverter : IValueConverter
    {
        public CurrentPlayerFontSizeConverter() { }

        public static CurrentPlayerFontSizeConverter Instance { get; } = new CurrentPlayerFontSizeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int currentPlayer = 0;
            int player        = 0;

            int.TryParse(value.ToString(), out currentPlayer);
            int.TryParse(parameter.ToString(), out player);

            if (currentPlayer == player)
            {
                // Current player
                return 26;
            }
            else
            {
                // Not the current player
                return 20;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class CurrentPlayerTextColorConverter : IValueConverter
    {
        public CurrentPlayerTextColorConverter() { }

        public static CurrentPlayerTextColorConverter Instance { get; } = new CurrentPlayerTextColorConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int currentPlayer = 0;
            int player        = 0;

            int.TryParse(value.ToString(), out currentPlayer);
            int.TryParse(parameter.ToString(), out player);

            // Same integer comparison as the other two converters, so all three agree on which
            // label belongs to the current player.
            if (currentPlayer == player)
            {
                // Current player
                return Color.Black;
            }
            else
            {
                // Not the current player
                return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
