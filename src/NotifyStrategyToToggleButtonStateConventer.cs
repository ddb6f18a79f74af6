/*
 * Converts a host's notify strategy to a three-state toggle value and back: Fail is unchecked,
 * Success is checked and Never is indeterminate.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Pritara.SimpleHostMonitor.Desktop
{
    [ValueConversion(typeof(HostInfo.NotifyStrategies), typeof(bool?))]
    public class NotifyStrategyToToggleButtonStateConventer:IValueConverter
    {

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only nullable-bool targets are handled; any other target type gets null, which a
            // three-state toggle shows as indeterminate.
            if(typeof(bool?) != targetType)
            {
                return null;
            }

            switch ((HostInfo.NotifyStrategies) value)
            {
                case HostInfo.NotifyStrategies.Fail:
                    return false;
                case HostInfo.NotifyStrategies.Success:
                    return true;
                case HostInfo.NotifyStrategies.Never:
                    return null;
            }
            // Any strategy value outside the three named ones shows as unchecked.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (typeof(HostInfo.NotifyStrategies) != targetType)
            {
                return null;
            }

            // A null from an indeterminate toggle maps back to Never.
            if(null == value)
            {
                return HostInfo.NotifyStrategies.Never;
            }

            if((bool) value)
            {
                return HostInfo.NotifyStrategies.Success;
            }

            return HostInfo.NotifyStrategies.Fail;
        }

        #endregion
    }
}
