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
            int currentRound      = 0;
            int previousGameRound = 0;

            int.TryParse(value.ToString(), out currentRound);
            int.TryParse(parameter.ToString(), out previousGameRound);

            if (currentRound == previousGameRound)
            {
                // Current round
                return FontAttributes.Bold;
            }
            else
            {
                // Not the current round
                return FontAttributes.None;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class CurrentPlayerFontSizeConverter : IValueConverter
    {
        public CurrentPlayerFontSizeConverter() { }

        public static CurrentPlayerFontSizeConverter Instance { get; } = new CurrentPlayerFontSizeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int currentRound      = 0;
            int previousGameRound = 0;

            int.TryParse(value.ToString(), out currentRound);
            int.TryParse(parameter.ToString(), out previousGameRound);

            if (currentRound == previousGameRound)
            {
                // Current round
                return 26;
            }
            else
            {
                // Not the current round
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
            int currentRound      = 0;
            int previousGameRound = 0;

            int.TryParse(value.ToString(), out currentRound);
            int.TryParse(parameter.ToString(), out previousGameRound);

            if (currentRound == previousGameRound)
            {
                // Current round
                return Color.Black;
            }
            else
            {
                // Not the current round
                return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
