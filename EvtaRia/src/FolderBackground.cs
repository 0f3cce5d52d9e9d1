/*
 * Draws a decorative background of outline icons scattered over a staggered grid, with each icon
 * randomly picked, resized, rotated and jittered. Icon shapes are Geometry resources looked up by
 * key for the chosen icon set, and the stroke brush comes from IconBrush or a resource fallback.
 * Property-change callbacks only set dirty flags. OnRender rebuilds the frozen brush and the
 * placement list when their flag is set, then strokes each geometry under its own transform. A
 * fixed Seed, or else a seed drawn per instance, makes a given size and icon set produce the same
 * layout on every rebuild.
 */
namespace EvtaRia.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    public class FolderBackground : FrameworkElement
    {
        // Reference extent the stroke thickness is scaled against.
        private const double ReferenceExtent = 18;

        /// <summary>
        /// Keys for the default set. Any key that is missing or is not a Geometry is skipped when
        /// loading, so a key's position here need not match its geometry's index later.
        /// </summary>
        private static readonly string[] FileManagerIconResourceKeys =
        {
            "BgIcon_FM_Folder",
            "BgIcon_FM_FolderOpen",
            "BgIcon_FM_FolderSymlink",
            "BgIcon_FM_File",
            "BgIcon_FM_FileText",
            "BgIcon_FM_FileZip",
            "BgIcon_FM_Archive",
            "BgIcon_FM_Image",
            "BgIcon_FM_Music",
            "BgIcon_FM_Video",
            "BgIcon_FM_Camera",
            "BgIcon_FM_Cloud",
            "BgIcon_FM_CloudUpload",
            "BgIcon_FM_CloudDownload",
            "BgIcon_FM_Server",
            "BgIcon_FM_Globe",
            "BgIcon_FM_Wifi",
            "BgIcon_FM_Signal",
            "BgIcon_FM_Database",
            "BgIcon_FM_Lock",
            "BgIcon_FM_Plug",
            "BgIcon_FM_Terminal",
            "BgIcon_FM_Download",
            "BgIcon_FM_Upload",
            "BgIcon_FM_Transfer",
            "BgIcon_FM_Refresh",
            "BgIcon_FM_Share",
            "BgIcon_FM_Link",
            "BgIcon_FM_Search",
            "BgIcon_FM_Star",
            "BgIcon_FM_Clock",
            "BgIcon_FM_HardDrive",
            "BgIcon_FM_Edit",
            "BgIcon_FM_Trash",
            "BgIcon_FM_Copy",
            "BgIcon_FM_Bookmark",
            "BgIcon_FM_Filter",
            "BgIcon_FM_Rocket",
        };

        private static readonly string[] RssReaderIconResourceKeys =
        {
            "BgIcon_RSS_Feed", "BgIcon_RSS_Newspaper", "BgIcon_RSS_Bookmark", "BgIcon_RSS_Bell",
            "BgIcon_RSS_Star", "BgIcon_RSS_Search", "BgIcon_RSS_Clock", "BgIcon_RSS_Heart",
            "BgIcon_RSS_Share", "BgIcon_RSS_Tag", "BgIcon_RSS_Comment", "BgIcon_RSS_Link",
            "BgIcon_RSS_Eye", "BgIcon_RSS_Refresh", "BgIcon_RSS_List", "BgIcon_RSS_Globe",
            "BgIcon_RSS_Sports", "BgIcon_RSS_Tech", "BgIcon_RSS_AI", "BgIcon_RSS_Health",
            "BgIcon_RSS_Finance", "BgIcon_RSS_Arts", "BgIcon_RSS_Nature", "BgIcon_RSS_Science",
            "BgIcon_RSS_Society", "BgIcon_RSS_Crypto", "BgIcon_RSS_Computers", "BgIcon_RSS_Software",
            "BgIcon_RSS_Auto", "BgIcon_RSS_Travel", "BgIcon_RSS_Food", "BgIcon_RSS_Entertainment",
            "BgIcon_RSS_Education", "BgIcon_RSS_Photography", "BgIcon_RSS_Music", "BgIcon_RSS_Gaming",
            "BgIcon_RSS_Lifestyle", "BgIcon_RSS_Career", "BgIcon_RSS_Weather", "BgIcon_RSS_Security",
            "BgIcon_RSS_Legal", "BgIcon_RSS_Medicine", "BgIcon_RSS_Astronomy", "BgIcon_RSS_Markets",
            "BgIcon_RSS_Research", "BgIcon_RSS_Local", "BgIcon_RSS_Fashion", "BgIcon_RSS_Photo",
            "BgIcon_RSS_Trending", "BgIcon_RSS_Podcast", "BgIcon_RSS_Video", "BgIcon_RSS_Books",
            "BgIcon_RSS_Robotics", "BgIcon_RSS_Fitness", "BgIcon_RSS_Energy", "BgIcon_RSS_Audio",
            "BgIcon_RSS_Physics", "BgIcon_RSS_Data", "BgIcon_RSS_Garden", "BgIcon_RSS_Internet",
            "BgIcon_RSS_Geopolitics", "BgIcon_RSS_Running", "BgIcon_RSS_Cooking", "BgIcon_RSS_Innovation",
            "BgIcon_RSS_EV", "BgIcon_RSS_Maritime", "BgIcon_RSS_Media", "BgIcon_RSS_Animals",
            "BgIcon_RSS_Outdoors", "BgIcon_RSS_SciFi", "BgIcon_RSS_Biotech", "BgIcon_RSS_Aerospace",
            "BgIcon_RSS_Mail", "BgIcon_RSS_Megaphone", "BgIcon_RSS_Idea", "BgIcon_RSS_Flag",
            "BgIcon_RSS_Map", "BgIcon_RSS_Chat", "BgIcon_RSS_Crown", "BgIcon_RSS_Broadcast",
            "BgIcon_RSS_Blog", "BgIcon_RSS_Reviews", "BgIcon_RSS_Explore", "BgIcon_RSS_Sun",
            "BgIcon_RSS_Wand", "BgIcon_RSS_Cycling", "BgIcon_RSS_Architecture", "BgIcon_RSS_Puzzle",
            "BgIcon_RSS_Anchor", "BgIcon_RSS_Signal",
        };

        private static readonly string[] TradingIconResourceKeys =
        {
            "BgIcon_TR_Candlestick",
            "BgIcon_TR_TrendUp",
            "BgIcon_TR_TrendDown",
            "BgIcon_TR_BarChart",
            "BgIcon_TR_AreaChart",
            "BgIcon_TR_Volume",
            "BgIcon_TR_ChartLine",
            "BgIcon_TR_ChartDots",
            "BgIcon_TR_Graph",
            "BgIcon_TR_Timeline",
            "BgIcon_TR_Pulse",
            "BgIcon_TR_PnL",
            "BgIcon_TR_Bitcoin",
            "BgIcon_TR_Ethereum",
            "BgIcon_TR_Dollar",
            "BgIcon_TR_Percent",
            "BgIcon_TR_Swap",
            "BgIcon_TR_Timeframe",
            "BgIcon_TR_PriceAlert",
            "BgIcon_TR_Lightning",
        };

        /// <summary>
        /// Has only two entries, which is within the six-icon threshold in AvoidNeighbours, so this
        /// set is drawn with no repeat avoidance.
        /// </summary>
        private static readonly string[] MissingImageIconResourceKeys =
        {
            "BgIcon_MI_Image",
            "BgIcon_MI_Camera",
        };

        private static readonly string[] MonitoringIconResourceKeys =
        {
            "BgIcon_MN_Globe",
            "BgIcon_MN_Server",
            "BgIcon_MN_ServerStack",
            "BgIcon_MN_Cloud",
            "BgIcon_MN_Wifi",
            "BgIcon_MN_WifiOff",
            "BgIcon_MN_Signal",
            "BgIcon_MN_Plug",
            "BgIcon_MN_PlugOff",
            "BgIcon_MN_World",
            "BgIcon_MN_Satellite",
            "BgIcon_MN_Antenna",
            "BgIcon_MN_Heartbeat",
            "BgIcon_MN_Pulse",
            "BgIcon_MN_Activity",
            "BgIcon_MN_Bell",
            "BgIcon_MN_BellAlert",
            "BgIcon_MN_Shield",
            "BgIcon_MN_ShieldCheck",
            "BgIcon_MN_AlertTriangle",
            "BgIcon_MN_Check",
            "BgIcon_MN_X",
            "BgIcon_MN_Clock",
            "BgIcon_MN_History",
            "BgIcon_MN_Eye",
            "BgIcon_MN_Radar",
            "BgIcon_MN_Gauge",
            "BgIcon_MN_ChartLine",
            "BgIcon_MN_Bug",
            "BgIcon_MN_Lock",
            "BgIcon_MN_Refresh",
            "BgIcon_MN_Webhook",
        };

        private static readonly string[] SecureNotesIconResourceKeys =
        {
            "BgIcon_SN_Lock","BgIcon_SN_Unlock","BgIcon_SN_Shield","BgIcon_SN_ShieldLock","BgIcon_SN_ShieldCheck","BgIcon_SN_Key","BgIcon_SN_Scan","BgIcon_SN_EyeOff","BgIcon_SN_Spy","BgIcon_SN_Keyhole","BgIcon_SN_Safe","BgIcon_SN_Binary","BgIcon_SN_Password","BgIcon_SN_LockSquare","BgIcon_SN_LockAccess","BgIcon_SN_Ghost","BgIcon_SN_WifiOff","BgIcon_SN_Fingerprint","BgIcon_SN_FaceId","BgIcon_SN_Auth2fa",
            "BgIcon_SN_LockBolt","BgIcon_SN_LockCode","BgIcon_SN_LockPassword","BgIcon_SN_ShieldHalf","BgIcon_SN_ShieldKeyhole","BgIcon_SN_FileShredder","BgIcon_SN_FileCertificate","BgIcon_SN_SquareKey","BgIcon_SN_UserShield","BgIcon_SN_Brain","BgIcon_SN_Radar","BgIcon_SN_TextRecognition",
            "BgIcon_SN_Writing","BgIcon_SN_Note","BgIcon_SN_Notebook","BgIcon_SN_Pencil","BgIcon_SN_Pen","BgIcon_SN_Clipboard","BgIcon_SN_FileText","BgIcon_SN_Notes","BgIcon_SN_Eraser","BgIcon_SN_Book","BgIcon_SN_CodeBlock","BgIcon_SN_Link","BgIcon_SN_Highlight","BgIcon_SN_Moon","BgIcon_SN_Sun","BgIcon_SN_Contrast","BgIcon_SN_Layers",
            "BgIcon_SN_Search","BgIcon_SN_Tag","BgIcon_SN_Pin","BgIcon_SN_Clock","BgIcon_SN_Calendar","BgIcon_SN_Check","BgIcon_SN_Checkbox","BgIcon_SN_Hash","BgIcon_SN_Paperclip",
            "BgIcon_SN_Archive","BgIcon_SN_Trash","BgIcon_SN_Copy","BgIcon_SN_Save","BgIcon_SN_FolderLock","BgIcon_SN_Infinity","BgIcon_SN_Heart","BgIcon_SN_Flame","BgIcon_SN_Diamond","BgIcon_SN_Stamp","BgIcon_SN_Hourglass","BgIcon_SN_Certificate"
        };

        public static readonly DependencyProperty IconSetProperty =
            DependencyProperty.Register(
                nameof(IconSet),
                typeof(FolderBackgroundIconSet),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    FolderBackgroundIconSet.FileManager,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnIconSetChanged));

        /// <summary>
        /// Maps an icon set to its key array with the same switch as LoadGeometries, so the two
        /// must stay in step. Any value not listed, FileManager included, falls to the file manager
        /// keys. The shared static array itself is returned.
        /// </summary>
        public static IReadOnlyList<string> GetIconKeys(FolderBackgroundIconSet iconSet)
        {
            switch (iconSet)
            {
                case FolderBackgroundIconSet.RssReader: return RssReaderIconResourceKeys;
                case FolderBackgroundIconSet.SecureNotes: return SecureNotesIconResourceKeys;
                case FolderBackgroundIconSet.ImagePlaceholder: return MissingImageIconResourceKeys;
                case FolderBackgroundIconSet.Trading: return TradingIconResourceKeys;
                case FolderBackgroundIconSet.Monitoring: return MonitoringIconResourceKeys;
                default: return FileManagerIconResourceKeys;
            }
        }

        public static readonly DependencyProperty IconBrushProperty =
            DependencyProperty.Register(
                nameof(IconBrush),
                typeof(Brush),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnPenDirty));

        /// <summary>
        /// Nominal length of an icon's longer side before size variation. It also sets the grid
        /// pitch and the on-screen stroke width.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register(
                nameof(IconSize),
                typeof(double),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    56.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnLayoutDirty));

        /// <summary>
        /// Stroke width per ReferenceExtent units of icon size. The drawn width works out as
        /// StrokeThickness * IconSize / ReferenceExtent, so the defaults give 1.5 * 56 / 18 ≈ 4.67
        /// for every icon, whatever its random scale or path extent.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
                nameof(StrokeThickness),
                typeof(double),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    1.5,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnPenDirty));

        /// <summary>
        /// Each icon is scaled by a factor drawn uniformly from 1 - v/2 up to just under 1 + v/2,
        /// so the default 0.5 gives 0.75 to 1.25 times IconSize.
        /// </summary>
        public static readonly DependencyProperty SizeVariationProperty =
            DependencyProperty.Register(
                nameof(SizeVariation),
                typeof(double),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    0.5,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnLayoutDirty));

        /// <summary>
        /// Largest rotation in degrees either way. Each icon gets an angle from -MaxRotation up to
        /// just under +MaxRotation.
        /// </summary>
        public static readonly DependencyProperty MaxRotationProperty =
            DependencyProperty.Register(
                nameof(MaxRotation),
                typeof(double),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    20.0,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnLayoutDirty));

        /// <summary>
        /// A negative value, such as the default -1, makes layouts use the seed this instance drew
        /// at construction. A value of zero or more lets any instance reproduce the same layout for
        /// the same size, icon set and settings.
        /// </summary>
        public static readonly DependencyProperty SeedProperty =
            DependencyProperty.Register(
                nameof(Seed),
                typeof(int),
                typeof(FolderBackground),
                new FrameworkPropertyMetadata(
                    -1,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnLayoutDirty));

        /// <summary>
        /// Shared source of per-instance seeds. Random is not thread-safe, so NextSeed locks it
        /// while drawing.
        /// </summary>
        private static readonly Random Seeds = new Random();

        /// <summary>
        /// Frozen pens keyed by stroke thickness in units of 1/500. The cache is emptied whenever
        /// the brush is rebuilt, because every cached pen holds the old brush.
        /// </summary>
        private readonly Dictionary<int, Pen> _penCache = new Dictionary<int, Pen>();
        private readonly int _seed = NextSeed();

        /// <summary>
        /// Per-icon draw data: the frozen placement transform, an index into _geometries, and the
        /// factor StrokeThickness is multiplied by to undo the transform's scaling of the stroke.
        /// </summary>
        private List<(MatrixTransform transform, int icon, double scale)> _placements;
        private List<Geometry> _geometries;
        private SolidColorBrush _penBrush;
        /// <summary>
        /// Both flags start true so that the first OnRender builds the brush and the layout.
        /// </summary>
        private bool _placementsDirty = true;
        private bool _penDirty = true;

        /// <summary>
        /// Rows and columns start one IconSize before the top-left edge and run one IconSize past
        /// the far edges, so clipping cuts off whatever lands outside the control.
        /// </summary>
        public FolderBackground() => ClipToBounds = true;

        public double MaxRotation
        {
            get => (double)GetValue(MaxRotationProperty);
            set => SetValue(MaxRotationProperty, value);
        }

        public FolderBackgroundIconSet IconSet
        {
            get => (FolderBackgroundIconSet)GetValue(IconSetProperty);
            set => SetValue(IconSetProperty, value);
        }

        public Brush IconBrush
        {
            get => (Brush)GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public double SizeVariation
        {
            get => (double)GetValue(SizeVariationProperty);
            set => SetValue(SizeVariationProperty, value);
        }

        public int Seed
        {
            get => (int)GetValue(SeedProperty);
            set => SetValue(SeedProperty, value);
        }

        private static int NextSeed()
        {
            lock (Seeds)
            {
                return Seeds.Next();
            }
        }

        /// <summary>
        /// Placement indices point into the old geometry list, so changing the set drops the loaded
        /// geometries as well as the layout. RebuildPlacements then reloads them for the new set.
        /// </summary>
        private static void OnIconSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FolderBackground background = (FolderBackground)d;
            background._geometries = null;
            background._placementsDirty = true;
        }

        /// <summary>
        /// Size, variation, rotation and seed affect only the layout, so changing them just
        /// requests a rebuild on the next render.
        /// </summary>
        private static void OnLayoutDirty(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((FolderBackground)d)._placementsDirty = true;

        /// <summary>
        /// Brush and thickness changes rebuild the brush and empty the pen cache on the next
        /// render. The layout is kept.
        /// </summary>
        private static void OnPenDirty(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((FolderBackground)d)._penDirty = true;

        /// <summary>
        /// A new size changes how many rows and columns fit. InvalidateVisual forces OnRender to
        /// run, and that is where the rebuild happens.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            _placementsDirty = true;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (_penDirty)
            {
                _penBrush = BuildPenBrush();
                _penCache.Clear();
                _penDirty = false;
            }

            // RebuildPlacements can return without a new list when the control has no size or no
            // geometry resolves. The flag is still cleared, and the next size or property change
            // sets it again.
            if (_placementsDirty)
            {
                RebuildPlacements();
                _placementsDirty = false;
            }

            List<(MatrixTransform transform, int icon, double scale)> placements = _placements;
            List<Geometry> geometries = _geometries;
            // Nothing is drawn without placements, geometries or a brush. That includes the case
            // where neither IconBrush nor the FolderBackgroundIconBrush resource is set.
            if (placements == null || placements.Count == 0 || geometries == null ||
                geometries.Count == 0 || _penBrush == null)
                return;

            double thickness = StrokeThickness;
            foreach ((MatrixTransform transform, int icon, double scale) in placements)
            {
                // The pushed transform scales the stroke as well, so the pen is widened or
                // narrowed by the placement's factor. Example: with IconSize 56 and a path 24
                // units across at iconScale 1, the matrix scale is 56 / 24 ≈ 2.333 and the factor
                // is 24 / 18 ≈ 1.333. A thickness of 1.5 then gives a 2.0 pen that ends up about
                // 4.67 wide on screen.
                dc.PushTransform(transform);
                dc.DrawGeometry(null, GetPen(thickness * scale), geometries[icon]);
                dc.Pop();
            }
        }

        /// <summary>
        /// Produces the frozen brush that all pens share. A SolidColorBrush has its colour and
        /// opacity copied into a new brush, and only that copy is frozen. Any other brush type is
        /// replaced by plain gray. Null is returned when no brush is set or found.
        /// </summary>
        private SolidColorBrush BuildPenBrush()
        {
            Brush brush = IconBrush ?? TryFindResource("FolderBackgroundIconBrush") as Brush;
            if (brush == null)
                return null;

            SolidColorBrush solid = brush as SolidColorBrush;
            var penBrush = solid == null
                ? new SolidColorBrush(Colors.Gray)
                : new SolidColorBrush(solid.Color) { Opacity = solid.Opacity };
            penBrush.Freeze();
            return penBrush;
        }

        /// <summary>
        /// Returns a frozen pen with round caps and joins, reusing a cached one when the rounded
        /// key matches. Example: 2.0 maps to key 1000, and any thickness within 0.001 of it reuses
        /// the first pen made for that key.
        /// </summary>
        private Pen GetPen(double thickness)
        {
            int key = (int)Math.Round(thickness * 500);
            if (_penCache.TryGetValue(key, out Pen pen))
                return pen;

            pen = new Pen(_penBrush, thickness)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round,
                LineJoin = PenLineJoin.Round,
            };
            pen.Freeze();
            _penCache[key] = pen;
            return pen;
        }

        /// <summary>
        /// Resolves the current set's keys through TryFindResource, which searches this element,
        /// its ancestors and then the application. Keys that resolve to nothing or to a
        /// non-Geometry are dropped, so the list can be shorter than the key array, or empty.
        /// Geometries are frozen where allowed, and this freezes the resource object itself.
        /// </summary>
        private List<Geometry> LoadGeometries()
        {
            string[] keys;
            switch (IconSet)
            {
                case FolderBackgroundIconSet.RssReader: keys = RssReaderIconResourceKeys; break;
                case FolderBackgroundIconSet.SecureNotes: keys = SecureNotesIconResourceKeys; break;
                case FolderBackgroundIconSet.ImagePlaceholder: keys = MissingImageIconResourceKeys; break;
                case FolderBackgroundIconSet.Trading: keys = TradingIconResourceKeys; break;
                case FolderBackgroundIconSet.Monitoring: keys = MonitoringIconResourceKeys; break;
                default: keys = FileManagerIconResourceKeys; break;
            }

            var geometries = new List<Geometry>(keys.Length);
            foreach (string key in keys)
            {
                if (!(TryFindResource(key) is Geometry geometry))
                    continue;

                if (geometry.CanFreeze && !geometry.IsFrozen)
                    geometry.Freeze();

                geometries.Add(geometry);
            }

            return geometries;
        }

        /// <summary>
        /// Lays icons out on a staggered grid and stores the result in _placements. It leaves
        /// _placements untouched when the control has zero size or no geometry resolves. An empty
        /// geometry list is reloaded on each rebuild, so resources that appear later are picked up.
        /// </summary>
        private void RebuildPlacements()
        {
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;

            if (_geometries == null || _geometries.Count == 0)
                _geometries = LoadGeometries();
            if (_geometries.Count == 0)
                return;

            // A fresh Random from the same seed replays the same sequence of draws, so an
            // unchanged size, set and settings give the same layout every time.
            var random = new Random(Seed >= 0 ? Seed : _seed);
            double iconSize = IconSize;
            double variation = SizeVariation;
            double maxAngle = MaxRotation;

            // The largest icon size after size variation, plus a jitter allowance.
            double maxSize = iconSize * (1 + variation * 0.5);
            double maxJitter = iconSize * 0.2;

            // Grid pitch, used for both columns and rows, so neighbours keep a gap.
            double step = (maxSize + maxJitter) / 0.64;
            // Worked with the defaults: maxSize = 56 * 1.25 = 70, maxJitter = 11.2, and step =
            // 81.2 / 0.64 = 126.875. Each icon may then move up to 126.875 * 0.18 ≈ 22.84 from its
            // grid point on each axis.
            double maxJitterX = step * 0.18;
            double maxJitterY = step * 0.18;
            int count = _geometries.Count;

            var placements = new List<(MatrixTransform, int, double)>();

            // Previous row: positions and icon indices, so a nearby icon above is not repeated.
            List<(double x, int icon)> previousRow = new List<(double, int)>();

            int iteration = 0;
            for (double cursorY = -iconSize; cursorY < ActualHeight + iconSize; cursorY += step)
            {
                // A half-step cursor offset on alternating rows, so icons stagger
                // rather than forming straight columns.
                double offsetX = (iteration++ & 1) == 1 ? step * 0.5 : 0;
                var currentRow = new List<(double x, int icon)>();

                // With the defaults and a width of 300, unshifted rows place icons at x = -56,
                // 70.875, 197.75 and 324.625. Shifted rows place them at 7.4375, 134.3125 and
                // 261.1875.
                for (double cursorX = -iconSize + offsetX; cursorX < ActualWidth + iconSize; cursorX += step)
                {
                    // The random pick is checked against the last icons in this row and nearby
                    // icons in the row above before it is used.
                    int index = AvoidNeighbours(random.Next(count), cursorX, step, currentRow, previousRow, count);

                    // Path data can have a nonzero origin; Geometry.Bounds is used as the icon box.
                    Rect bounds = _geometries[index].Bounds;
                    // A path with no area cannot be scaled to size, so it is skipped. It is also
                    // left out of currentRow, so it does not count as a neighbour.
                    if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
                        continue;

                    double iconScale = 1 - variation * 0.5 + random.NextDouble() * variation;

                    // Jitter and angle are each drawn uniformly from -max up to just under +max.
                    // The draws happen in a fixed order, which is part of what lets a seed
                    // reproduce a layout.
                    double targetX = cursorX + (random.NextDouble() - 0.5) * 2 * maxJitterX;
                    double targetY = cursorY + (random.NextDouble() - 0.5) * 2 * maxJitterY;
                    double angle = (random.NextDouble() - 0.5) * 2 * maxAngle;

                    // A 3x3 matrix applies centre, scale, rotate, then lands it.
                    double drawSize = Math.Max(bounds.Width, bounds.Height);
                    // Dividing by the longer side keeps the aspect ratio and makes that side
                    // iconSize * iconScale long. Example: a 24 by 12 path at iconScale 1.25 with
                    // IconSize 56 gets scale 70 / 24 ≈ 2.917.
                    double scale = iconSize * iconScale / drawSize;
                    var shapeCenter = new Point(
                        bounds.X + bounds.Width * 0.5,
                        bounds.Y + bounds.Height * 0.5);

                    // Matrix.Translate, Scale and Rotate each append, so the steps apply in the
                    // order written. Rotation is about the origin, which the first translate has
                    // moved to the shape centre, and the last translate puts that centre at the
                    // jittered target.
                    var matrix = Matrix.Identity;
                    matrix.Translate(-shapeCenter.X, -shapeCenter.Y);
                    matrix.Scale(scale, scale);
                    matrix.Rotate(angle);
                    matrix.Translate(targetX, targetY);

                    var transform = new MatrixTransform(matrix);
                    transform.Freeze();
                    // iconSize / ReferenceExtent / scale equals ReferenceExtent... compensation
                    // factor, which in turn equals drawSize / (ReferenceExtent * iconScale).
                    placements.Add((transform, index, iconSize / ReferenceExtent / scale));
                    // The grid position is recorded rather than the jittered one, so neighbour
                    // distances in AvoidNeighbours are measured on the grid.
                    currentRow.Add((cursorX, index));
                }

                // Only one row back is kept, so icons two rows apart may repeat freely.
                previousRow = currentRow;
            }

            _placements = placements;
        }

        /// <summary>
        /// Steps a colliding index on to the next one in the cycle. A candidate collides
        /// with either of the last two icons in this row, or with the same icon in the
        /// previous row closer than 1.6 steps.
        /// </summary>
        private static int AvoidNeighbours(
            int icon,
            double x,
            double step,
            List<(double x, int icon)> row,
            List<(double x, int icon)> previousRow,
            int count)
        {
            // Small sets are left as drawn; there are too few icons to avoid repeats.
            if (count <= 6)
                return icon;

            // Because rows alternate a half-step shift, the 1.6-step window catches the
            // previous-row entries at 0.5 and 1.5 steps on either side.
            bool Repeats(int candidate)
            {
                for (int i = Math.Max(0, row.Count - 2); i < row.Count; i++)
                {
                    if (row[i].icon == candidate)
                        return true;
                }

                foreach ((double x, int icon) neighbour in previousRow)
                {
                    if (neighbour.icon == candidate && Math.Abs(neighbour.x - x) < step * 1.6)
                        return true;
                }

                return false;
            }

            // Scans forward cyclically for an index that does not repeat. At most six indices can
            // be blocked: two from this row and four from the row above, since a 3.2-step window
            // holds at most four entries a step or more apart. With more than six icons a free
            // index is therefore found, and if none were, count steps would bring icon back to the
            // original pick.
            for (int attempt = 0; attempt < count && Repeats(icon); attempt++)
                icon = (icon + 1) % count;

            return icon;
        }
    }
}
