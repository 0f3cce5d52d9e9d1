/*
 * Maps a bool to a star icon, filled for true and outline for false; the cast throws for null or
 * any value that is not a bool.
 */
using System;
using Ixvanix.App.Views.Converters;
using EvtaRia.Controls;

internal sealed class FavoriteIconConverter : ValueConverterMarkupExtension<FavoriteIconConverter>
{
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return (bool)value
            ? FlatIcon.Get("StarIcon")
            : FlatIcon.Get("StarOutlineIcon");
    }
}
