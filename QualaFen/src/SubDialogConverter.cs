/*
 * Turns a bound dialog view model into a non-animated overlay that is already showing that dialog,
 * so it can be used directly as content; any other value yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using Ixvanix.App.Views.Converters;
using EvtaRia.Controls;
using EvtaRia.ViewModels;

internal sealed class SubDialogConverter : ValueConverterMarkupExtension<SubDialogConverter>
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not DialogViewModel dvm) 
            return null;

        var container = new SubDialogOverlay
        {
            IsAnimationEnabled = false
        };

        container.ShowStaticDialog(dvm, true);

        return container;
    }
}
