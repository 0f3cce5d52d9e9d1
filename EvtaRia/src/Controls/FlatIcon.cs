/*
 * Draws one Geometry filled with Foreground, scaled evenly to fit the element and shifted so the
 * top-left corner of its bounds lands at the origin. Foreground shares TextElement's property and
 * inherits, so an icon takes the colour of the text around it unless set; a change to either
 * property redraws it.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvtaRia.Controls
{
    /// <summary>A one-colour vector icon: a Geometry resource drawn to fit its size in the inherited Foreground.</summary>
    public class FlatIcon : FrameworkElement
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(Geometry), typeof(FlatIcon),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(typeof(FlatIcon),
            new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        public Geometry Data
        {
            get => (Geometry)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        /// <summary>The icon whose Geometry resource has this key; null when there is none.</summary>
        public static FlatIcon Get(string key) =>
            Application.Current?.TryFindResource(key) is Geometry geometry ? new FlatIcon { Data = geometry, Width = 16, Height = 16 } : null;

        /// <summary>
        /// Only Data and the size are copied, so the new icon takes its Foreground from where it is
        /// placed.
        /// </summary>
        public FlatIcon Resize(double width, double height) => new FlatIcon { Data = Data, Width = width, Height = height };

        protected override void OnRender(DrawingContext dc)
        {
            var bounds = Data?.Bounds ?? Rect.Empty;
            // Nothing is drawn for missing data or for bounds with no width or height, which also
            // keeps the division below from dividing by zero.
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0) return;
            // The smaller ratio keeps the aspect: 24×24 bounds in 16×16 give 0.667, and 32×16
            // bounds in 16×16 give 0.5, drawing 16×8 at the top.
            double scale = Math.Min(ActualWidth / bounds.Width, ActualHeight / bounds.Height);
            dc.PushTransform(new MatrixTransform(scale, 0, 0, scale, -bounds.X * scale, -bounds.Y * scale));
            dc.DrawGeometry(Foreground, null, Data);
            dc.Pop();
        }
    }
}
