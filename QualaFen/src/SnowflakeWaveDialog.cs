using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EvtaRia.ViewModels;

/// <summary>
/// The short wave of snowflakes shown over the window once start-up has finished; it closes itself
/// when the wave has passed.
/// </summary>
internal sealed class SnowflakeWaveDialog : DialogViewModel<SnowflakeWaveView>
{
}

/// <summary>A row of snowflakes that fades in and out once, then closes its dialog.</summary>
internal sealed class SnowflakeWaveView : UserControl
{
    public SnowflakeWaveView(SnowflakeWaveDialog dialog)
    {
        var text = new TextBlock { Text = "\u2744  \u2744  \u2744  \u2744  \u2744", FontSize = 32, Opacity = 0,
            HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        Content = text;
        IsHitTestVisible = false;
        Loaded += (_, __) =>
        {
            var wave = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.8)) { AutoReverse = true };
            wave.Completed += (s, e) => _ = dialog.CloseDialog(true);
            text.BeginAnimation(UIElement.OpacityProperty, wave);
        };
    }
}
