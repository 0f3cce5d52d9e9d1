using System;
using System.Globalization;
using System.Windows;
using Ixvanix.App.Views.Converters;
using Ixvanix.App.ViewModels.Exchanges;

namespace QualaFen.Views
{
	/// <summary>
	/// Collapses an exchange element when the first bound value is RequirementLevel.Disabled or the
	/// second is a RestrictedExchangeViewModel, and shows it otherwise.
	/// </summary>
	internal sealed class ExchangeVisibilityConverter : MultiValueConverterMarkupExtension<ExchangeVisibilityConverter>
	{
		public ExchangeVisibilityConverter()
		{
		}

		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			object obj = values[0];
			// If the first value is not a RequirementLevel, the element stays visible whatever the
			// second value is.
			if (obj is RequirementLevel)
			{
				RequirementLevel level = (RequirementLevel)obj;
				// Using "as" means a second value of another type does not throw; it simply does
				// not count as restricted.
				ExchangeViewModel exchangeViewModel = values[1] as ExchangeViewModel;
				if (level == RequirementLevel.Disabled || exchangeViewModel is RestrictedExchangeViewModel)
				{
					return System.Windows.Visibility.Collapsed;
				}
			}
			return System.Windows.Visibility.Visible;
		}
	}
}
