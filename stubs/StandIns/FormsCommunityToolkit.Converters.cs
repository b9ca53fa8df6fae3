// Stand-in for FormsCommunityToolkit.Converters: the HasDataConverter the pages use.
using System.Globalization;
using Xamarin.Forms;

namespace FormsCommunityToolkit.Converters
{
    /// <summary>
    /// Unlike Plugin.Share, options is ignored here.
    /// </summary>
    public class HasDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
