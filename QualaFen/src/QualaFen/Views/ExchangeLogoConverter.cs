/*
 * Turns an exchange view model into a pack URI for a logo image in the assembly that defines its
 * model's type.
 */
using System;
using System.Globalization;
using System.Windows;
using Ixvanix.App.Views.Converters;
using Ixvanix.App.ViewModels.Exchanges;

namespace QualaFen.Views
{
	internal sealed class ExchangeLogoConverter : ValueConverterMarkupExtension<ExchangeLogoConverter>
	{
		public ExchangeLogoConverter()
		{
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This is a cast, not "as", so a value of another type throws; null still passes and
			// yields null.
			ExchangeViewModel exchangeViewModel = (ExchangeViewModel)value;
			object result;
			if (exchangeViewModel == null || exchangeViewModel.Model == null)
			{
				result = null;
			}
			else
			{
				var model = exchangeViewModel.Model;
				result = "pack://application:,,,/" + model.GetType().Assembly.GetName().Name + ";Component/Resources/logo.png";
			}
			return result;
		}
	}
}
