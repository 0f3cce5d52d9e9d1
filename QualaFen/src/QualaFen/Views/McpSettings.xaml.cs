/*
 * Hosts the assistant settings page and keeps its PasswordInput field from being edited: typed
 * text, pasted text and every key except Tab and caret movement are swallowed, while focus can
 * still leave the field and the caret can still move through the text.
 */
namespace QualaFen.Views
{
	internal sealed partial class McpSettingsView : global::System.Windows.Controls.UserControl
	{
		internal McpSettingsView(AssistantViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
			// The shared handlers are created on first use and then reused, so each view instance
			// attaches the same delegate objects.
			this.PasswordInput.PreviewTextInput += McpSettingsView.PasswordHandlerCache.PreviewTextInputHandler ?? (McpSettingsView.PasswordHandlerCache.PreviewTextInputHandler = new global::System.Windows.Input.TextCompositionEventHandler(McpSettingsView.PasswordHandlerCache.Instance.OnPreviewTextInput));
			this.PasswordInput.PreviewKeyDown += new global::System.Windows.Input.KeyEventHandler(McpSettingsView.OnPasswordPreviewKeyDown);
			global::System.Windows.DataObject.AddPastingHandler(this.PasswordInput, McpSettingsView.PasswordHandlerCache.PasteHandler ?? (McpSettingsView.PasswordHandlerCache.PasteHandler = new global::System.Windows.DataObjectPastingEventHandler(McpSettingsView.PasswordHandlerCache.Instance.OnPasting)));
		}

		/// <summary>
		/// Tab, Home, End, Left and Right pass through, so focus can leave the field and the caret
		/// can move; any other key, such as Delete or Backspace, is marked handled before the field
		/// acts on it.
		/// </summary>
		private static void OnPasswordPreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e)
		{
			global::System.Windows.Input.Key key = e.Key;
			if (key == global::System.Windows.Input.Key.Tab || key == global::System.Windows.Input.Key.End || key == global::System.Windows.Input.Key.Home || key == global::System.Windows.Input.Key.Left || key == global::System.Windows.Input.Key.Right)
			{
				return;
			}
			e.Handled = true;
		}

		private sealed partial class PasswordHandlerCache
		{
			public static global::System.Windows.Input.TextCompositionEventHandler PreviewTextInputHandler;

			public static global::System.Windows.DataObjectPastingEventHandler PasteHandler;

			public static readonly McpSettingsView.PasswordHandlerCache Instance = new McpSettingsView.PasswordHandlerCache();

			// Typed and pasted text are both refused, so the token field stays read-only.
			public void OnPreviewTextInput(object sender, global::System.Windows.Input.TextCompositionEventArgs e) => e.Handled = true;

			public void OnPasting(object sender, global::System.Windows.DataObjectPastingEventArgs e) => e.CancelCommand();
		}
	}
}
