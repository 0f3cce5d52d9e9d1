/*
 * Draws a ticker tile as a template-less button. Its row of price tokens can be highlighted,
 * followed by a direction triangle, and a label line shows the symbol and a signed value. Callers
 * push data through SetItemsAndPrice or UpdateItems and size it through SetLayout. UpdateItems
 * holds a colour highlight from the first changed token for one second, and TryClearHighlight
 * releases it. FormattedText objects are cached by text and colour state. Changes to font size,
 * DPI or brushes clear that cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

internal sealed class TickerTile : Button
{
    /// <summary>
    /// Each brush is registered with AffectsRender, so replacing a theme resource redraws the tile.
    /// </summary>
    public static readonly DependencyProperty SurfaceBrushProperty = Register("SurfaceBrush");

    public static readonly DependencyProperty TextBrushProperty = Register("TextBrush");

    public static readonly DependencyProperty MutedBrushProperty = Register("MutedBrush");

    public static readonly DependencyProperty UpBrushProperty = Register("UpBrush");

    public static readonly DependencyProperty DownBrushProperty = Register("DownBrush");

    public static readonly DependencyProperty HoverBrushProperty = Register("HoverBrush");

    /// <summary>
    /// The key leaves out font size. SetLayout clears the cache whenever the size changes, so
    /// entries always match the current size.
    /// </summary>
    private readonly Dictionary<(string Text, int State), FormattedText> _formattedTextCache = new();

    private static readonly TimeSpan _holdDuration = TimeSpan.FromSeconds(1.0);

    private FormattedText? _priceText;

    private List<TextToken> _items = [];

    /// <summary>
    /// -1 means no highlight. Otherwise tokens from this index to the end are drawn in the up or
    /// down colour.
    /// </summary>
    private int _heldIndex = -1;

    /// <summary>
    /// Taken from the visual's DPI at the start of each render, before any FormattedText is built.
    /// </summary>
    private double _pixelsPerDip = 1.0;

    /// <summary>
    /// TryClearHighlight refuses to clear before this time unless it is forced.
    /// </summary>
    private DateTime _releaseAllowedAt;

    private decimal? _price;

    private int _direction = 1;

    private double _fontSize = 24.0;

    private double _verticalOffset;

    public Brush GetSurfaceBrush() => (Brush)GetValue(SurfaceBrushProperty);

    public Brush GetTextBrush() => (Brush)GetValue(TextBrushProperty);

    public Brush GetMutedBrush() => (Brush)GetValue(MutedBrushProperty);

    public Brush GetUpBrush() => (Brush)GetValue(UpBrushProperty);

    public Brush GetDownBrush() => (Brush)GetValue(DownBrushProperty);

    public Brush? HoverBrush => (Brush)GetValue(HoverBrushProperty);

    public string Symbol { get; }

    public IReadOnlyList<TextToken> GetItems() => _items;

    public decimal? GetPrice() => _price;

    public int GetDirection() => _direction;

    public bool IsHighlighted() => _heldIndex >= 0;

    public double GetFontSize() => _fontSize;

    public double GetVerticalOffset() => _verticalOffset;

    public TickerTile(string symbol)
    {
        Symbol = symbol;
        // No template is applied, so nothing is drawn besides what OnRender draws. Content only
        // holds the symbol.
        Template = null;
        base.Focusable = false;
        base.IsTabStop = false;
        FocusVisualStyle = null;
        base.Cursor = System.Windows.Input.Cursors.Hand;
        base.SnapsToDevicePixels = true;
        base.Content = symbol;
        // Resource references follow theme switches at run time. Each change reaches
        // OnPropertyChanged and clears the text cache.
        SetResourceReference(SurfaceBrushProperty, "BackgroundBrush");
        SetResourceReference(TextBrushProperty, "ForegroundBrush");
        SetResourceReference(MutedBrushProperty, "Foreground60Brush");
        SetResourceReference(UpBrushProperty, "TickerUpBrush");
        SetResourceReference(DownBrushProperty, "TickerDownBrush");
        SetResourceReference(HoverBrushProperty, "Border40Brush");
    }

    public void SetItemsAndPrice(List<TextToken> items, decimal? price)
    {
        _items = items;
        _price = price;
        // A negative value points the triangle down. Zero, positive or null all point it up.
        _direction = price is < 0m ? -1 : 1;
        _heldIndex = -1;
        _priceText = null;
        InvalidateVisual();
    }

    /// <summary>
    /// Returns true if the tokens are unchanged or the new tokens fit the current width. Both
    /// checks run against the old tokens before _items is replaced.
    /// </summary>
    public bool UpdateItems(List<TextToken> items, int direction, decimal? price, DateTime now)
    {
        bool result = PriceFormatter.SegmentsEqual(_items, items) || FitsBody(items);
        // For example, changing 101.25 to 101.37 differs first at the token for the 3. That index
        // and every later token start the one-second highlight.
        int changedIndex = PriceFormatter.FirstDifferenceIndex(_items, items);
        _items = items;
        if (_price != price)
        {
            _price = price;
            _priceText = null;
        }

        // A direction of 0 or identical tokens leaves any running highlight and its release time
        // as they were.
        if (changedIndex >= 0 && direction != 0)
        {
            _direction = direction;
            _heldIndex = changedIndex;
            _releaseAllowedAt = now + _holdDuration;
        }

        InvalidateVisual();
        return result;
    }

    /// <summary>
    /// Width is measured in ems: the tokens plus 0.6 and 0.68 ems of padding. For example, tokens
    /// of 5 ems at size 20 need (5 + 1.28) × 20 = 125.6 pixels. A tile not yet laid out (width 0)
    /// never fits.
    /// </summary>
    private bool FitsBody(IReadOnlyList<TextToken> items) => ActualWidth > 0.0 && (TextMeasurer.MeasureTokens(items) + 0.6 + 0.68) * GetFontSize() <= ActualWidth;

    public bool TryClearHighlight(DateTime now, bool force)
    {
        // Without force, a hold set at 10:00:00 stays until 10:00:01.
        if (_heldIndex < 0 || !force && now < _releaseAllowedAt)
        {
            return false;
        }

        _heldIndex = -1;
        InvalidateVisual();
        return true;
    }

    public void SetLayout(double size, double verticalOffset)
    {
        // Changes below 0.01 keep the caches, so tiny layout jitter does not rebuild text.
        if (Math.Abs(GetFontSize() - size) > 0.01)
        {
            _fontSize = size;
            _formattedTextCache.Clear();
            _priceText = null;
        }

        _verticalOffset = verticalOffset;
        InvalidateVisual();
    }

    public string GetDisplayText() => $"{Symbol} {PriceFormatter.ToText(_items)}, {PriceFormatter.Change(GetPrice())}";

    protected override AutomationPeer OnCreateAutomationPeer() => new TickerTileAutomationPeer(this);

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
    {
        base.OnPropertyChanged(args);
        // Hover only changes the border, so the cached text stays valid.
        if (args.Property == UIElement.IsMouseOverProperty)
        {
            InvalidateVisual();
        }
        else if (args.Property.OwnerType == typeof(TickerTile))
        {
            _formattedTextCache.Clear();
            _priceText = null;
        }
    }

    protected override void OnDpiChanged(DpiScale formerDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(formerDpi, newDpi);
        _formattedTextCache.Clear();
        _priceText = null;
    }

    /// <summary>
    /// The tile asks for no space, so its size comes entirely from the size the parent arranges.
    /// </summary>
    protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize) => new(0.0, 0.0);

    protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize) => finalSize;

    protected override void OnRender(DrawingContext context)
    {
        double width = ActualWidth;
        double height = ActualHeight;
        if (width <= 0.0 || height <= 0.0)
        {
            return;
        }

        // The DPI is read every frame so new text matches the current monitor.
        _pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
        context.DrawRectangle(GetSurfaceBrush(), null, new System.Windows.Rect(0.0, 0.0, width, height));
        // The 1-pixel border is inset half a pixel to land on whole pixels. It is skipped while a
        // parent TreemapPanel reports a highlight.
        if (IsMouseOver && HoverBrush != null && (VisualParent is not QualaFen.Views.TreemapPanel panel || !panel.GetIsHighlighted()))
        {
            context.DrawRectangle(null, new System.Windows.Media.Pen(HoverBrush, 1.0), new System.Windows.Rect(0.5, 0.5, width - 1.0, height - 1.0));
        }

        if (_items.Count == 0)
        {
            return;
        }

        double fontSize = GetFontSize();
        (double boxHeight, double baselineAscent, double labelSize) = SegmentLayout.LabelSizes(fontSize);
        double leftPadding = 0.34 * fontSize;
        double verticalOffset = GetVerticalOffset();
        context.PushClip(new RectangleGeometry(new System.Windows.Rect(0.0, 0.0, width, height)));
        double digitTopY = verticalOffset + boxHeight - 1.1 * fontSize;
        double digitBaselineY = verticalOffset + baselineAscent;
        double xCursor = leftPadding;
        for (int i = 0; i < _items.Count; i++)
        {
            TextToken token = _items[i];
            // State 0 is the normal colour, 1 is up and 2 is down. State 3 is muted and is used
            // only for the label line.
            int state = _heldIndex >= 0 && i >= _heldIndex
                ? (GetDirection() > 0 ? 1 : 2)
                : 0;
            // Each character of a Count token is drawn separately in a fixed cell, the widest
            // digit at the smaller pitch, and centred there. Changing digits therefore do not
            // shift later tokens.
            if (token.GetCategory() == SegmentKind.Count)
            {
                double pitch = fontSize * 0.56;
                // Subscript digits sit on a baseline 1.88 pitches below digitTopY, with pitch at
                // 0.56 of the font size.
                double baseline = digitTopY + 0.93 * pitch + 0.95 * pitch;
                string text = token.Text;
                for (int j = 0; j < text.Length; j++)
                {
                    char character = text[j];
                    double cell = TextMeasurer.MaxDigitWidth() * pitch;
                    FormattedText span = TextForeground(character.ToString(), state, pitch, true);
                    context.DrawText(span, new System.Windows.Point(xCursor + (cell - span.WidthIncludingTrailingWhitespace) / 2.0, baseline - span.Baseline));
                    xCursor += cell;
                }
            }
            else
            {
                double tokenWidth = TextMeasurer.MeasureToken(token) * fontSize;
                FormattedText tokenText = TextForeground(token.Text, state, fontSize, false);
                // Digit tokens are centred in their measured width so that narrow digits keep the
                // column fixed. Other tokens are left-aligned.
                double offset = token.GetCategory() == SegmentKind.Digit ? (tokenWidth - tokenText.WidthIncludingTrailingWhitespace) / 2.0 : 0.0;
                context.DrawText(tokenText, new System.Windows.Point(xCursor + offset, digitBaselineY - tokenText.Baseline));
                xCursor += tokenWidth;
            }
        }

        // The triangle starts 0.16 ems after the last token and is 0.38 by 0.33 ems.
        double x = xCursor + 0.16 * fontSize;
        DrawTriangle(context, x, digitTopY + 0.435 * fontSize, 0.38 * fontSize, 0.33 * fontSize);
        double priceSize = labelSize;
        FormattedText reference = TextForeground("0", 3, priceSize, false);
        double labelBaselineY = verticalOffset + (priceSize * 1.2 - reference.Height) / 2.0 + reference.Baseline;
        double priceEdge = DrawGlyphs(context, leftPadding, labelBaselineY, priceSize);
        FormattedText? price = PriceText(priceSize);
        if (price != null)
        {
            // The value is right-aligned to whichever is further right: the triangle's right edge,
            // or the symbol's end plus one label-size gap plus the value's width. This keeps the
            // value clear of the symbol.
            double priceLeft = Math.Max(x + 0.38 * fontSize, priceEdge + priceSize + price.WidthIncludingTrailingWhitespace);
            context.DrawText(price, new System.Windows.Point(priceLeft - price.WidthIncludingTrailingWhitespace, labelBaselineY - price.Baseline));
        }

        // Removes the clip pushed before the tokens were drawn.
        context.Pop();
    }

    private void DrawTriangle(DrawingContext context, double x0, double y, double width, double height)
    {
        Brush? brush = GetDirection() > 0
            ? GetUpBrush()
            : GetDownBrush();
        if (brush == null)
        {
            return;
        }

        StreamGeometry geometry = new();
        using (StreamGeometryContext streamGeometryContext = geometry.Open())
        {
            // Pointing up puts the apex at the top centre. Pointing down puts the flat edge at the
            // top and the apex at the bottom.
            if (GetDirection() > 0)
            {
                streamGeometryContext.BeginFigure(new System.Windows.Point(x0 + width / 2.0, y), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(new System.Windows.Point(x0 + width, y + height), isStroked: false, isSmoothJoin: false);
                streamGeometryContext.LineTo(new System.Windows.Point(x0, y + height), isStroked: false, isSmoothJoin: false);
            }
            else
            {
                streamGeometryContext.BeginFigure(new System.Windows.Point(x0, y), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(new System.Windows.Point(x0 + width, y), isStroked: false, isSmoothJoin: false);
                streamGeometryContext.LineTo(new System.Windows.Point(x0 + width / 2.0, y + height), isStroked: false, isSmoothJoin: false);
            }
        }

        geometry.Freeze();
        // The triangle is fully opaque only while a highlight is held.
        context.PushOpacity(IsHighlighted() ? 1.0 : 0.5);
        context.DrawGeometry(brush, null, geometry);
        context.Pop();
    }

    private double DrawGlyphs(DrawingContext context, double start, double baselineY, double fontSize)
    {
        double spacing = 0.07 * fontSize;
        double cursor = start;
        // Symbol is split into text elements, so combining sequences are drawn as one unit.
        TextElementEnumerator elements = StringInfo.GetTextElementEnumerator(Symbol);
        while (elements.MoveNext())
        {
            FormattedText span = TextForeground(elements.GetTextElement(), 3, fontSize, false);
            context.DrawText(span, new System.Windows.Point(cursor, baselineY - span.Baseline));
            cursor += span.WidthIncludingTrailingWhitespace + spacing;
        }

        // The last gap is not counted, so the result is the right edge of the last glyph.
        return cursor - spacing;
    }

    private FormattedText? PriceText(double size)
    {
        if (!GetPrice().HasValue)
        {
            return null;
        }

        // Built once and then reused until a price, font size, DPI or brush change resets
        // _priceText. The size passed on later calls is not applied.
        if (_priceText == null)
        {
            // Negative values use the down brush, and zero or positive values use the up brush.
            Brush? brush = GetPrice() < 0m
                ? GetDownBrush()
                : GetUpBrush();
            _priceText = new FormattedText(PriceFormatter.Change(GetPrice()), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, TextMeasurer.mediumTypeface, size, brush!, _pixelsPerDip);
        }

        return _priceText;
    }

    private FormattedText TextForeground(string text, int state, double size, bool invariant)
    {
        (string, int) key = invariant ? ("_" + text, state) : (text, state);
        if (_formattedTextCache.TryGetValue(key, out FormattedText? value))
        {
            return value;
        }

        // State 3 uses the muted brush, 2 the down brush and 1 the up brush. Any other state uses
        // the normal text brush.
        Brush? foreground = (state == 3
                ? GetMutedBrush()
                : state == 2
                    ? GetDownBrush()
                    : state == 1
                        ? GetUpBrush()
                        : GetTextBrush())!;
        FormattedText formattedText = new(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, TextMeasurer.boldTypeface, size, foreground, _pixelsPerDip);
        _formattedTextCache[key] = formattedText;
        return formattedText;
    }

    /// <summary>
    /// All six brush properties share this registration: Brush type, default null, redraw on
    /// change.
    /// </summary>
    private static DependencyProperty Register(string name) => DependencyProperty.Register(name, typeof(Brush), typeof(TickerTile), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    private sealed class TickerTileAutomationPeer : ButtonAutomationPeer
    {
        public TickerTileAutomationPeer(TickerTile owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The accessible name reads the symbol, the tokens joined as text, and the formatted
        /// value.
        /// </summary>
        protected override string GetNameCore() => ((TickerTile)Owner).GetDisplayText();

        protected override string GetClassNameCore() => "TickerTile";
    }
}
