/*
 * Plays the appear storyboard each time the logo is loaded. It runs the lights storyboard only
 * while the control is loaded and IsAnimated is true. Both the IsAnimated change callback and the
 * Loaded handler go through CheckAnimated, and Unloaded stops the lights.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for AppLogo.xaml
	/// </summary>
	internal sealed partial class AppLogo : UserControl
	{
		public AppLogo()
		{
			InitializeComponent();

			Loaded += Handle_Loaded;
			Unloaded += Handle_Unloaded;
		}

		public static readonly System.Windows.DependencyProperty IsAnimatedProperty =
			System.Windows.DependencyProperty.Register("IsAnimated", typeof(bool), typeof(AppLogo),
				new System.Windows.PropertyMetadata(false, (s, e) => ((AppLogo)s).CheckAnimated()));
		public bool IsAnimated
		{
			get { return (bool)GetValue(IsAnimatedProperty); }
			set { SetValue(IsAnimatedProperty, value); }
		}

		private void Handle_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Animate the appear animation
			((Storyboard)Resources["Appear"]).Begin(this);

			CheckAnimated();
		}

		private void Handle_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.CancelAnimation();
		}

		/// <summary>
		/// Non-null only while the lights storyboard is running. CheckAnimated uses it to avoid
		/// starting the storyboard twice, and CancelAnimation uses it to know there is something to
		/// stop.
		/// </summary>
		private Storyboard _lightsAnimation;
		private void CheckAnimated()
		{
			// A change to IsAnimated made before loading is not lost, because Handle_Loaded calls
			// this method again once the control is loaded.
			if (!IsLoaded)
				return;

			if (IsAnimated && _lightsAnimation == null)
			{
				_lightsAnimation = (Storyboard)Resources["Lights"];
				// Begun as controllable, which is what lets the later Stop(this) in
				// CancelAnimation stop it.
				_lightsAnimation.Begin(this, true);
			}
			else if (!IsAnimated)
			{
				this.CancelAnimation();
			}
		}

		private void CancelAnimation()
		{
			if (_lightsAnimation == null)
				return;
			_lightsAnimation.Stop(this);
			_lightsAnimation = null;
		}
	}

}
