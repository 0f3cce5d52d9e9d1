/*
 * Holds two converters: one turns a country code into a flag image from the application's
 * resources, and the other turns a bool into Visible or Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;
using Ixvanix.App.Views.Converters;

namespace QualaFen.Views
{
	public sealed class CountryFlagConverter : ValueConverterMarkupExtension<CountryFlagConverter>
	{
		public CountryFlagConverter()
		{
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var code = value as string;
			if (string.IsNullOrEmpty(code))
				return null;
			try
			{
				// The code is lower-cased, so "US" and "us" load the same us.png. Any exception
				// while building the image yields null instead of propagating.
				return new BitmapImage(new Uri($"pack://application:,,,/QualaFen;component/Resources/Images/Countries/{code.ToLowerInvariant()}.png", UriKind.Absolute));
			}
			catch
			{
				return null;
			}
		}
	}

	public sealed class BoolToVisibilityConverter2 : ValueConverterMarkupExtension<BoolToVisibilityConverter2>
	{
		public BoolToVisibilityConverter2()
		{
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything other than a boxed true, including null, gives Hidden, which unlike
			// Collapsed keeps the element's layout space.
			return value is bool && (bool)value ? Visibility.Visible : Visibility.Hidden;
		}
	}

}
