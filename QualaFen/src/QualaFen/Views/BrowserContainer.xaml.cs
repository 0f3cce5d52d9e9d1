/*
 * Hosts a CefSharp browser that is created only after CEF, and the backend server when
 * ServerRequired is set, have finished starting. It shows a busy dialog while waiting and a status
 * text on failure. Callers await GetInitializationTask, which completes true once the browser
 * reports it is initialized, or false as soon as any failure message is shown. GetBrowser returns
 * null until CreateBrowser has run.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CefSharp;


namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for BrowserContainer.xaml
	/// </summary>
	public sealed partial class BrowserContainer : UserControl, IDisposable
	{
		private bool m_loaded;
		private CefSharp.Wpf.ChromiumWebBrowser m_webView;
		/// <summary>
		/// Completed at most once: TrySetResult lets the first outcome, success or failure, win and
		/// ignores later ones.
		/// </summary>
		private readonly TaskCompletionSource<bool> m_initTcs = new TaskCompletionSource<bool>();

		public BrowserContainer()
		{
			InitializeComponent();
			Loaded += Handle_Loaded;
		}

		private async void Handle_Loaded(object sender, RoutedEventArgs __unused)
		{
			// Loaded can fire again when the control is re-added to the visual tree, and this flag
			// keeps the start-up from running twice.
			if (m_loaded)
				return;
			m_loaded = true;

			EvtaRia.ViewModels.BusyDialogViewModel dlg = null;
			try
			{
				// The busy dialog is shown only when CEF is not ready yet, so otherwise dlg stays
				// null and the finally block has nothing to close.
				if (!Ixvanix.Common.Misc.Global.CefInitialized)
				{
					dlg = new EvtaRia.ViewModels.BusyDialogViewModel("Initializing browser...");
					DialogOverlay.ShowDialog(dlg);
				}

				// 1. Wait for CEF
				var cefOk = await Ixvanix.Common.Misc.Global.WaitForCef();
				if (!cefOk)
				{
					DisplayMessage("CEF initialization failed. Please restart the app.");
					return;
				}
				// 2. Wait for backend server
				if (ServerRequired) 
				{
					try
					{
						await Ixvanix.Common.Misc.Global.WaitForServer();
					}
					catch (Exception ex)
					{
						DisplayMessage("Server initialization failed: " + ex.Message);
						return;
					}
				}
				CreateBrowser();
			}
			catch (Exception ex)
			{
				// Errors thrown outside the server wait land here. When CEF could not be found,
				// the exception's own text is shown instead of the generic message.
				var msg = Ixvanix.Common.Misc.Global.CefNotFound
						? ex.Message
						: "CEF initialization failed. Please restart the app.";
				DisplayMessage(msg);
			}
			finally
			{
				dlg?.Close(true);
			}
		}

		private void DisplayMessage(string message)
		{
			StatusText.Text = message;
			StatusText.Visibility = Visibility.Visible;
			m_initTcs.TrySetResult(false);
		}

		private void CreateBrowser()
		{
			m_webView = new CefSharp.Wpf.ChromiumWebBrowser();
			m_webView.BrowserSettings.WindowlessFrameRate = FrameRateHelper.WindowlessFrameRate();
			m_webView.IsBrowserInitializedChanged += Handle_BrowserInitialized;
			BrowserHost.Children.Add(m_webView);
		}

		private void Handle_BrowserInitialized(object _, DependencyPropertyChangedEventArgs __)
		{
			// The event also fires on changes back to false, so only the first true completes the
			// task, after which the handler unsubscribes.
			if (m_webView.IsBrowserInitialized)
			{
				m_webView.IsBrowserInitializedChanged -= Handle_BrowserInitialized;
				m_initTcs.TrySetResult(true);
			}
		}

		public CefSharp.Wpf.ChromiumWebBrowser GetBrowser() => m_webView;
		public Task<bool> GetInitializationTask() => m_initTcs.Task;

		public static readonly DependencyProperty ServerRequiredProperty =
			DependencyProperty.Register("ServerRequired", typeof(bool), typeof(BrowserContainer),
				new PropertyMetadata(false));
		public bool ServerRequired
		{
			get => (bool)GetValue(ServerRequiredProperty);
			set => SetValue(ServerRequiredProperty, value);
		}

		public void Dispose()
		{
			try
			{
				// Any exception thrown during disposal is swallowed here.
				m_webView?.Dispose();
			}
			catch (Exception)
			{
			}
		}
	}
}
