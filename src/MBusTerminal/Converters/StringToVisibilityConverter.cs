using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MBusTerminal.Converters
{
	/// <summary>
	/// Returns Visible if string is not empty
	/// </summary>
	public class StringToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Returns Visibility
		/// </summary>
		/// <param name="value">string to check for empty string</param>
		/// <param name="targetType">not used</param>
		/// <param name="parameter">not used</param>
		/// <param name="culture">not used</param>
		/// <returns>Visible or Collapsed</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, empty, or a value whose ToString is empty gives Collapsed, which takes no
			// layout space. Whitespace-only text counts as Visible.
			Visibility result = Visibility.Collapsed;

			if (value != null && !string.IsNullOrEmpty(value.ToString()))
			{
				result = Visibility.Visible;
			}

			return result;
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <exception cref="NotSupportedException">not used</exception>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: a two-way binding through this converter throws when the target value
			// changes.
			throw new NotSupportedException("ConvertBack");
		}
	}
}
