/*
 * Shows a row of star toggle buttons whose checked state mirrors RatingValue. Hovering a star
 * previews that star's rating, leaving restores the stored value, and clicking stores the star's
 * rating, which flows back through bindings that are two-way by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvtaRia.Controls;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for RatingStars.xaml
	/// </summary>
	public sealed partial class RatingStars : UserControl
	{

		public RatingStars()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty RatingValueProperty =
			DependencyProperty.Register("RatingValue", typeof(int), typeof(RatingStars),
				new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public int RatingValue
		{
			get { return (int)GetValue(RatingValueProperty); }
			set { SetValue(RatingValueProperty, value); }
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.Property == RatingValueProperty)
				UpdateStars(RatingValue);

			base.OnPropertyChanged(e);
		}

		private void Handle_Click(object sender, RoutedEventArgs e )
		{
			SetValue(RatingValueProperty, GetRating(sender));
		}

		private void Handle_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			UpdateStars(GetRating(sender));
		}

		private void Handle_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			UpdateStars(RatingValue);
		}

		/// <summary>
		/// Each star's Tag must hold an integer string such as "3"; a sender that is not a
		/// ToggleButton or a non-numeric tag makes this throw.
		/// </summary>
		private static int GetRating(object sender)
		{
			return int.Parse((sender as ToggleButton).Tag.ToString());
		}

		private void UpdateStars(int rating)
		{
			var children = StarsPanel.Children;
			// Star i is checked when i is below the rating, so rating 3 checks the first three
			// children and rating 0 unchecks all of them.
			for (int i = 0; i < children.Count; i++) {
				(children[i] as ToggleButton).IsChecked = i < rating;
			}
		}
	}
}
