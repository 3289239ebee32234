/*
 * Maps a bound value to a display label for WPF bindings: '0' to 单品种, '1' to 无限制, anything else to
 * 未知. ConvertBack always throws NotSupportedException, so the value can only flow toward the view.
 */
using System;
using System.Windows.Data;

namespace Alnonex.Plugins.MmTrade.Convertor
{
    public class TaskExecTypeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = value == null ? string.Empty : value.ToString();
            // Only the first character counts, so "10" maps like "1"; null or empty becomes '\0'
            // and reaches the default.
            switch (text.Length > 0 ? text[0] : '\0')
            {
                case '0':
                    return "单品种";
                case '1':
                    return "无限制";
                default:
                    return "未知";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
