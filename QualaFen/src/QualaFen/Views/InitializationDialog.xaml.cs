/*
 * Builds the initialization dialog view from its view model and paints a grain overlay with a
 * tiled noise brush. The brush is generated once and cached in a static field.
 */
#pragma warning disable
using System;
using Ixvanix.App.ViewModels;

namespace QualaFen.Views
{
    public sealed partial class InitializationDialogView : System.Windows.Controls.UserControl {
        private static System.Windows.Media.ImageBrush noiseBrush;
        public InitializationDialogView( Ixvanix.App.ViewModels.InitializationDialogViewModel dataContext) {
            this.DataContext = dataContext;
            this.InitializeComponent();
            // The first view creates the brush, and later views reuse the frozen instance.
            this.noiseRectangle.Fill = noiseBrush ?? ( noiseBrush = CreateNoiseBrush());
            dataContext.RaiseInitDialogCallback( this);
        }
        private static System.Windows.Media.ImageBrush CreateNoiseBrush() {
            const int tileWidth = 128;
            const int tileHeight = 128;
            var pixels = new byte[tileWidth * tileHeight * 4];
            // The fixed seed gives the same pattern on every run.
            var random = new Random(7);
            for (var i = 0; i < pixels.Length; i += 4) {
                // Next(12) gives 0 to 11, so each pixel is nearly transparent.
                var density = (byte) random.Next(12);

                // About half the pixels are black. The rest use the density value for every colour
                // channel, which keeps each channel no higher than alpha, as premultiplied Pbgra32
                // requires.
                var luminance = random.Next(2) == 0
                    ? (byte) 0
                    : density;

                pixels[i + 0] = luminance;
                pixels[i + 1] = luminance;
                pixels[i + 2] = luminance;
                pixels[i + 3] = density;
            }

            // The stride is 128 × 4 = 512 bytes per row, which matches the 65,536-byte buffer for
            // 128 rows.
            var source = System.Windows.Media.Imaging.BitmapSource.Create(
                tileWidth,
                tileHeight,
                96d,
                96d,
                System.Windows.Media.PixelFormats.Pbgra32,
                null,
                pixels,
                tileWidth * 4);

            source.Freeze();

            var overlay = new System.Windows.Media.ImageBrush(source) {
                TileMode = System.Windows.Media.TileMode.Tile,
                Stretch = System.Windows.Media.Stretch.None,
                ViewportUnits = System.Windows.Media.BrushMappingMode.Absolute,
                Viewport = new System.Windows.Rect(0, 0, tileWidth, tileHeight)
            };

            // Freezing the brush makes it read-only so it can be shared across views.
            overlay.Freeze();
            return overlay;
        }
    }
}
