/*
 * Produces a localized label from the key passed as the converter parameter, appending the first
 * bound value in parentheses when one is available.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvtaRia.Controls;

namespace QualaFen.Views
{
	public sealed class LocalizedFormatConverter : System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var key = parameter as string;
			if (string.IsNullOrEmpty(key))
				return null;

			string str = Ixvanix.Common.Localization.Loc.Get(key);
			// ElementAtOrDefault gives null for an empty values array, in which case the plain
			// label is returned. With a bound value of 4, the result is the label followed by "
			// (4)".
			var rating = values.ElementAtOrDefault(0);

			if (rating == null || rating == DependencyProperty.UnsetValue)
				return str;

			return str + string.Format(" ({0})", rating);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
