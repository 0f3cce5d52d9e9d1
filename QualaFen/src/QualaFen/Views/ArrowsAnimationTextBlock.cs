/*
 * Flashes the foreground of a separately supplied TextBlock green when Value rises and red when it
 * falls, then fades it back. The static constructor resolves both colors from application
 * resources, and each instance takes its up and down storyboards from its own Resources. Assigning
 * TextBlock adds a flash-and-restore pair of color animations to each storyboard. Each later Value
 * change is compared with the stored previous value to decide which storyboard starts.
 */
using EvtaRia.Controls;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace QualaFen.Views
{
    public sealed partial class ArrowsAnimationTextBlock : UserControl
    {
        private static readonly Color UpColor;

        private static readonly Color DownColor;

        public static readonly DependencyProperty TextBlockProperty;

        public static readonly DependencyProperty ValueProperty;

        public static readonly DependencyProperty BackgroundVisibilityProperty;

        private readonly Storyboard downStoryboard;

        private readonly Storyboard upStoryboard;

        /// <summary>
        /// Last Value seen; it is null before the first change and after any change to null, and no
        /// animation runs while it is null.
        /// </summary>
        private double? previousValue;

        static ArrowsAnimationTextBlock()
        {
            TextBlockProperty = DependencyProperty.Register("TextBlock", typeof(TextBlock), typeof(ArrowsAnimationTextBlock), new PropertyMetadata(null));
            ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(ArrowsAnimationTextBlock), new PropertyMetadata(null));
            BackgroundVisibilityProperty = DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(ArrowsAnimationTextBlock), new PropertyMetadata(Visibility.Visible));
            // FindResource throws when either key is missing, which makes initialization of the
            // type fail.
            UpColor = (Color)Application.Current.FindResource("GreenColor");
            DownColor = (Color)Application.Current.FindResource("RedColor");
        }

        public ArrowsAnimationTextBlock()
        {
            this.InitializeComponent();
            // The animations that recolor the target text are added to these storyboards later,
            // when TextBlock is assigned.
            this.upStoryboard = this.Resources["UpStoryboard"] as Storyboard;
            this.downStoryboard = this.Resources["DownStoryboard"] as Storyboard;
        }

        public Visibility BackgroundVisibility
        {
            get
            {
                return (Visibility)base.GetValue(BackgroundVisibilityProperty);
            }
            set
            {
                base.SetValue(BackgroundVisibilityProperty, value);
            }
        }

        public TextBlock TextBlock
        {
            get
            {
                return (TextBlock)base.GetValue(TextBlockProperty);
            }
            set
            {
                base.SetValue(TextBlockProperty, value);
            }
        }

        public double? Value
        {
            get
            {
                return (double?)base.GetValue(ValueProperty);
            }
            set
            {
                base.SetValue(ValueProperty, value);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ValueProperty)
            {
                double? newValue = (double?)e.NewValue;
                // The first value only seeds previousValue. A null on either side compares false
                // both ways, so 5 → null → 7 animates neither step, and an equal value leaves
                // whatever is running alone.
                if (this.previousValue.HasValue)
                {
                    try
                    {
                        if (newValue > this.previousValue)
                        {
                            // Stopping the opposite storyboard first keeps two animations from
                            // competing for the same foreground color; Begin restarts this one, so
                            // the four-second hold counts from the latest rise.
                            this.downStoryboard.Stop();
                            this.upStoryboard.Begin();
                        }
                        else if (newValue < this.previousValue)
                        {
                            this.upStoryboard.Stop();
                            this.downStoryboard.Begin();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                this.previousValue = newValue;
            }
            else if (e.Property == TextBlockProperty)
            {
                TextBlock textBlock = e.NewValue as TextBlock;
                if (textBlock == null)
                {
                    return;
                }
                this.AddColorAnimations(textBlock, DownColor, this.downStoryboard);
                this.AddColorAnimations(textBlock, UpColor, this.upStoryboard);
            }
            else if (e.Property == BackgroundVisibilityProperty)
            {
                // Each change is copied onto the backgroundBorder element; the registered default
                // is Visible.
                this.backgroundBorder.Visibility = (Visibility)e.NewValue;
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Per storyboard: from 0 to 0.35 s the color fades to the given one and is held, then from
        /// 4 s to 4.25 s it fades back. The restore animation sets neither From nor To, so it runs
        /// from the current animated color to the property's base value, and HoldEnd keeps each end
        /// state.
        /// </summary>
        private void AddColorAnimations(TextBlock textBlock, Color color, Storyboard storyboard)
        {
            ColorAnimation flashAnimation = new ColorAnimation
            {
                FillBehavior = FillBehavior.HoldEnd,
                Duration = TimeSpan.Parse("0:0:0.35"),
                To = color
            };
            Storyboard.SetTarget(flashAnimation, textBlock);
            // The path reaches through Foreground into SolidColorBrush.Color, so this works only
            // while the TextBlock's foreground is a SolidColorBrush.
            Storyboard.SetTargetProperty(flashAnimation, new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));
            storyboard.Children.Add(flashAnimation);
            ColorAnimation restoreAnimation = new ColorAnimation
            {
                FillBehavior = FillBehavior.HoldEnd,
                Duration = TimeSpan.Parse("0:0:0.25"),
                BeginTime = TimeSpan.Parse("0:0:4")
            };
            Storyboard.SetTarget(restoreAnimation, textBlock);
            Storyboard.SetTargetProperty(restoreAnimation, new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));
            storyboard.Children.Add(restoreAnimation);
        }

    }
}
