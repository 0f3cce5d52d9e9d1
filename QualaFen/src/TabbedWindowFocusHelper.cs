/*
 * Moves keyboard focus into the selected tab of a TabbedWindow, preferring the embedded Chromium
 * browser and otherwise falling back to a list-like control. Attach hooks focus, activation, load
 * and tab-selection events, and each of them queues a dispatcher callback. That callback starts a
 * 300 ms timer that keeps calling TryFocusActiveTab until it reports done. The single static flag
 * is shared by every attached window, so while one window's attempt is queued, triggers from any
 * window are dropped.
 */
using System;
using EvtaRia.Controls;
using System.Windows;
using EvtaRia.ViewModels;
using EvtaRia.Views;
using CefSharp.Wpf;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using QualaFen.Views;

public static class TabbedWindowFocusHelper
{
  /// <summary>
  /// Set while a focus attempt is queued, so triggers arriving before it runs return early.
  /// </summary>
  private static bool _focusQueued;

  public static void Attach(TabbedWindow window)
  {
    window.GotKeyboardFocus += (_, _) =>
    {
      QueueFocusAttempt(window, true, 0);
    };
    window.Activated += (_, _) =>
    {
      QueueFocusAttempt(window, true, 0);
    };
    if (window.IsLoaded)
    {
      QueueFocusAttempt(window, true, 0);
    }
    else
    {
      window.Loaded += (_, _) =>
      {
        QueueFocusAttempt(window, true, 0);
      };
    }

    // The tab control is looked up once, here; if the DataContext is not yet a
    // TabbedWindowViewModel, tab switches never queue focus attempts.
    var tabControl = (window.DataContext as TabbedWindowViewModel)?.TabControl;
    if (null != tabControl)
    {
      tabControl.SelectionChanged += (_, _) =>
      {
        QueueFocusAttempt(window, true, 0);
      };
    }
  }

  private static void QueueFocusAttempt(TabbedWindow window, bool forceFocus, int attempt)
  {
    if (_focusQueued)
    {
      return;
    }
    _focusQueued = true;
    window.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
    {
      // Cleared before polling begins, so a later trigger starts a new timer even while earlier
      // timers are still ticking.
      _focusQueued = false;
      StartFocusPolling(window, forceFocus, attempt);
    }));
  }

  private static void StartFocusPolling(TabbedWindow window, bool forceFocus, int attempt)
  {
    var timer = new DispatcherTimer(DispatcherPriority.Background, window.Dispatcher)
    {
      Interval = TimeSpan.FromMilliseconds(300)
    };
    timer.Tick += TimerTick;
    timer.Start();

    void TimerTick(object? sender, EventArgs e)
    {
      if (TryFocusActiveTab(window, forceFocus))
      {
        timer.Stop();
      }
    }
  }

  /// <summary>
  /// Returns true to stop the timer and false to keep polling; false is returned only while the
  /// selected tab has no content object.
  /// </summary>
  private static bool TryFocusActiveTab(TabbedWindow window, bool forceFocus)
  {
    if (!window.IsActive)
    {
      return true;
    }

    // With forceFocus set, it acts only when the window itself holds keyboard focus; if focus is
    // elsewhere, polling simply stops.
    if (forceFocus && Keyboard.FocusedElement != window)
    {
      return true;
    }

    // Walks the whole visual tree of the window, so any visible overlay background, even one
    // nested deep in a tab, blocks the focus move.
    if (HasBlockingSubDialog(window))
    {
      // Don't steal keyboard focus into a hidden ChromiumWebBrowser while dialogs are open.
      return true;
    }

    var tabControl = (window.DataContext as TabbedWindowViewModel)?.TabControl;
    var tab = tabControl?.AsTabItem(tabControl.SelectedItem);
    if (tab?.Content is not DependencyObject tabContent)
    {
      return false;
    }

    // Without forceFocus, focus that is already inside the tab content is left alone.
    if (!forceFocus && Keyboard.FocusedElement is DependencyObject focused && ContainsVisual(tabContent, focused))
    {
      return true;
    }

    // A failure while focusing ends polling instead of retrying every 300 ms.
    try
    {
      FocusChromium(tabContent);
      return true;
    }
    catch (Exception)
    {
      return true;
    }
  }

  /// <summary>
  /// Walks upward through visual parents until the ancestor is found or GetParent returns null at
  /// the root.
  /// </summary>
  private static bool ContainsVisual(DependencyObject ancestor, DependencyObject visual)
  {
    while (null != visual)
    {
      if (ReferenceEquals(ancestor, visual))
      {
        return true;
      }

      visual = VisualTreeHelper.GetParent(visual);
    }

    return false;
  }

  /// <summary>
  /// If no BrowserContainer is found, or it yields no browser, focus goes to the fallback selector
  /// instead.
  /// </summary>
  private static void FocusChromium(DependencyObject content)
  {
    if (FindChromiumBrowser(content)?.GetBrowser() is { } chromium)
    {
      chromium.Focus();
      return;
    }

    FocusFallback(content);
  }

  /// <summary>
  /// Depth-first search that returns the first BrowserContainer in child order, including the
  /// element itself.
  /// </summary>
  private static BrowserContainer? FindChromiumBrowser(DependencyObject element)
  {
    if (element is BrowserContainer chromium)
    {
      return chromium;
    }

    var childCount = VisualTreeHelper.GetChildrenCount(element);
    for (var i = 0; i < childCount; i++)
    {
      if (FindChromiumBrowser(VisualTreeHelper.GetChild(element, i)) is { } child)
      {
        return child;
      }
    }

    return null;
  }

  /// <summary>
  /// Focuses the selected item's container when it exists, is visible and accepts focus; otherwise
  /// it focuses the selector as a whole.
  /// </summary>
  private static void FocusFallback(DependencyObject content)
  {
    if (FindFocusableFallback(content) is not { } selector)
    {
      return;
    }

    if (null != selector.SelectedItem &&
        selector.ItemContainerGenerator.ContainerFromItem(selector.SelectedItem) is UIElement { IsVisible: true } item &&
        item.Focus())
    {
      return;
    }
    selector.Focus();
  }


  /// <summary>
  /// Depth-first search for the first visible Selector that is not a ComboBox and has at least one
  /// item; an empty ListBox is skipped and its children are searched instead.
  /// </summary>
  private static Selector? FindFocusableFallback(DependencyObject element)
  {
    if (element is Selector { Items.Count: > 0 } selector && element is not System.Windows.Controls.ComboBox && selector.IsVisible)
    {
      return selector;
    }

    var childCount = VisualTreeHelper.GetChildrenCount(element);
    for (var i = 0; i < childCount; i++)
    {
      if (FindFocusableFallback(VisualTreeHelper.GetChild(element, i)) is { } child)
      {
        return child;
      }
    }

    return null;
  }

  private static bool HasBlockingSubDialog(DependencyObject element)
  {
    // An overlay counts as blocking only while its background border is visible.
    if (element is SubDialogOverlay { IsBackgroundBorderVisible: true })
    {
      return true;
    }

    var count = VisualTreeHelper.GetChildrenCount(element);
    for (var i = 0; i < count; i++)
    {
      if (HasBlockingSubDialog(VisualTreeHelper.GetChild(element, i)))
      {
        return true;
      }
    }

    return false;
  }
}
