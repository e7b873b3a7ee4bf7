/*
 * Converts between an enum-typed property and a group of checkable controls, such as radio
 * buttons, each of which passes one member name as the converter parameter. Convert reports
 * whether the bound value's text matches that name, ignoring case. ConvertBack turns a checked
 * control back into that enum member. Both methods log their inputs, and any exception is logged
 * and then rethrown.
 */
namespace RENVAREX.EvveTix.BridgeManager
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using log4net;

    [ValueConversion(typeof(Enum), typeof(Array))]
    public class EnumToBooleanConverter : IValueConverter
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(EnumToBooleanConverter).Name);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            _Logger.Info($"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.");
            _Logger.Debug($"Value: {value}, Type: {targetType}, Parameter: {parameter}");

            bool result = false;
            try
            {
                // A missing value or parameter counts as unchecked rather than as an error.
                if (value == null || parameter == null)
                {
                    return false;
                }

                string checkValue = value.ToString();
                string targetValue = parameter.ToString();

                // The comparison is on text, so the value Folder with the parameter "folder" gives
                // true, while the parameter "Folders" gives false.
                result = checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
                _Logger.Debug($"Result is: {result}");

                return result;
            }
            catch (Exception ex)
            {
                string message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(message);
                throw ex;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            _Logger.Info($"Class {MethodBase.GetCurrentMethod().ReflectedType.Name} Method {MethodBase.GetCurrentMethod().Name} called.");
            _Logger.Debug($"Value: {value}, Type: {targetType}, Parameter: {parameter}");
            try
            {
                // Reached when the button is checked or unchecked; only a checked button writes its
                // member, and a null parameter leaves the source unchanged.
                if (!true.Equals(value))
                {
                    return Binding.DoNothing;
                }

                string useValue = parameter?.ToString();
                if (useValue == null)
                {
                    return DependencyProperty.UnsetValue;
                }

                // Enum.Parse is case-sensitive here and throws on a name that is not a member of
                // targetType; the catch below logs that and rethrows it.
                return Enum.Parse(targetType, useValue);
            }
            catch (Exception ex)
            {
                string message = $"{MethodBase.GetCurrentMethod().ReflectedType.Name}.{MethodBase.GetCurrentMethod().Name} exception: {ex.Source}-{ex.Message}";
                _Logger.Error(message);
                throw ex;
            }
        }
    }
}
