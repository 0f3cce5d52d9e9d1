using System;
using System.Globalization;
using System.Windows.Data;

namespace QualaFen.Views
{
	// Converter for ScreenerViewMode to display appropriate icon
	public sealed class ScreenerViewModeIconConverter : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or foreign value throws on this cast.
			var mode = (Ixvanix.Models.Models.ScreenerViewMode)value;
			switch (mode)
			{
				// Each mode shows the icon of the other mode, which a click switches to.
				case Ixvanix.Models.Models.ScreenerViewMode.Relaxed:
					// Show the mode you'll switch to (Compact), so user sees what clicking will do
					return EvtaRia.Controls.FlatIcon.Get("ViewModeCompactIcon");
				case Ixvanix.Models.Models.ScreenerViewMode.Compact:
					// Show the mode you'll switch to (Relaxed)
					return EvtaRia.Controls.FlatIcon.Get("ViewModeRelaxedIcon");
				default:
					// Unknown modes show no icon.
					return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
