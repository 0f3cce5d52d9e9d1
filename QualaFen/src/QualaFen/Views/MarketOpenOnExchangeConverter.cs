using System;
using System.Globalization;
using System.Windows.Data;
using Ixvanix.App.Views.Converters;

namespace QualaFen.Views
{
	/// <summary>
	/// Builds the localized "Trading.OpenOnExchange" text for a market view model, naming its
	/// exchange's provider, for both single-value and multi-value bindings.
	/// </summary>
	internal sealed class MarketOpenOnExchangeConverter : ValueConverterMarkupExtension<MarketOpenOnExchangeConverter>, IMultiValueConverter
	{
		public MarketOpenOnExchangeConverter()
		{
		}

		/// <summary>
		/// Multi-value bindings use only the first value, and a null or empty array is treated as a
		/// null value, which yields null.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return this.Convert((values != null && values.Length != 0) ? values[0] : null, targetType, parameter, culture);
		}

		/// <summary>
		/// The conversion is for display only, so converting back always throws.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var market = value as Ixvanix.App.ViewModels.Markets.MarketViewModel;
			if (market == null)
				return null;
			// The exchange's provider name is passed as the argument to the localized string.
			return Ixvanix.Common.Localization.Loc.Get("Trading.OpenOnExchange", market.Exchange.ProviderName);
		}
	}
}
