/*
 * Maps a bound string to Visibility, collapsing the element only for an empty string. Each failure
 * is logged through ExceptionReporter with all binding arguments, then rethrown.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using Sentinels;

namespace VelneTra.Converters
{
	internal sealed class EmptyStringVisibleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// A null value casts to null and is not equal to "", so it yields Visible.
				// Whitespace also stays visible. A non-string value throws InvalidCastException.
				return (string)value != "" ? Visibility.Visible : Visibility.Collapsed;
			}
			catch (Exception ex)
			{
				ExceptionReporter.TryLogException(ex, this, value, targetType, parameter, culture);
				// A bare throw keeps the original stack trace after logging.
				throw;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Converting back is unsupported, so every call is logged and fails.
				throw new NotSupportedException();
			}
			catch (Exception ex)
			{
				ExceptionReporter.TryLogException(ex, this, value, targetType, parameter, culture);
				throw;
			}
		}
	}
}
