using CefSharp;

public sealed class SuppressContextMenuHandler : IContextMenuHandler
{
    /// <summary>
    /// Removes all items from the context menu
    /// </summary>
    public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
        IContextMenuParams parameters, IMenuModel model)
    {
        // Clearing the model leaves no items, so no context menu is shown.
        model.Clear();
    }

    /// <summary>
    /// Action from the context menu
    /// </summary>
    public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
        IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
    {
        // False lets the browser carry out the default handling for the command.
        return false;
    }

    /// <summary>
    /// Called when the context menu is dismissed irregardless of whether the menu was NULL
    /// </summary>
    public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
    {
    }

    public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
        IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
    {
        // False lets the browser use its default menu display, which the cleared model leaves
        // empty.
        return false;
    }
}
