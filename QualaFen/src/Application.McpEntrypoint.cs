/*
 * Holds three separate UI helpers. LinkTile is an immutable tile model whose logo comes from an
 * embedded resource and whose three brushes are frozen tints of one colour.
 * OutdatedShortcutChecker detects a start from an older app-<version> folder than the newest one
 * installed. It then either relaunches through the stub executable or warns the user.
 * GroupViewModel groups hotkey entries under a localized title and refreshes that title and the
 * entries' names on request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixvanix.Common.Localization;
using GalaSoft.MvvmLight;

/// <summary>
/// Read-only display model.
/// </summary>
public sealed class LinkTile
{
    private readonly string _title;

    private readonly string _subtitle;

    private readonly string _url;

    private readonly ImageSource _logo;

    private readonly Brush _tileBack;

    private readonly Brush _borderBrush;

    private readonly Brush _hoverBorderBrush;

    /// <summary>
    /// Name of the assembly containing this class, so pack URIs resolve resources from it.
    /// </summary>
    private static readonly string s_asmName =
        Assembly.GetExecutingAssembly().GetName().Name;

    public LinkTile(string title, string subtitle, string url, string logoPath, Color color)
    {
        _title = title;
        _subtitle = subtitle;
        _url = url;
        _logo = LogoFromUri(logoPath);
        // Background and border use the colour at alpha 0x20 and 0x60, about 13% and 38% opacity.
        // The hover border uses the colour unchanged.
        _tileBack = Frozen(new SolidColorBrush(WithAlpha(color, 0x20)));
        _borderBrush = Frozen(new SolidColorBrush(WithAlpha(color, 0x60)));
        _hoverBorderBrush = Frozen(new SolidColorBrush(color));
    }

    public string Title => _title;

    public string Subtitle => _subtitle;

    public string Url => _url;

    public ImageSource Logo => _logo;

    public Brush TileBackground => _tileBack;

    public Brush BorderBrush => _borderBrush;

    public Brush HoverBrush => _hoverBorderBrush;

    private static ImageSource LogoFromUri(string packedPath)
    {
        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.UriSource =
            new Uri("pack://application:,,,/" + s_asmName + ";component/" + packedPath,
                UriKind.Absolute);
        // OnLoad decodes the image during EndInit, so it can be frozen immediately and used from
        // other threads.
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();
        bitmapImage.Freeze();
        return bitmapImage;
    }

    private static Color WithAlpha(Color baseColor, byte alpha)
    {
        return Color.FromArgb(alpha, baseColor.R, baseColor.G, baseColor.B);
    }

    /// <summary>
    /// Freezes only when possible; a brush that can't be frozen is returned still mutable.
    /// </summary>
    private static T Frozen<T>(T f) where T : Freezable
    {
        if (f.CanFreeze)
        {
            f.Freeze();
        }

        return f;
    }
}

public static class OutdatedShortcutChecker
{
    public static void CheckForOutdatedShortcut()
    {
        // Returns at once unless the path contains an \app- folder.
        string location = Assembly.GetExecutingAssembly().Location;
        if (!location.Contains("\\app-"))
        {
            return;
        }

        try
        {
            Version shortcutVersion = GetVersionFromPath(location);
            if (shortcutVersion == null)
            {
                return;
            }

            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string fileNameWithoutExtension =
                Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location ??
                                                 "QualaFen");
            // The install root is LocalAppData joined with the entry executable's name without
            // extension, not the parent of the running folder.
            string installRoot = Path.Combine(localAppData, fileNameWithoutExtension);
            if (!Directory.Exists(installRoot))
            {
                return;
            }

            string[] appFolders = Directory.GetDirectories(installRoot, "app-*");
            Version latestVersion = null;
            // Keeps the highest parsed version among the app-* folders. Version comparison is
            // numeric, so app-1.10.0 beats app-1.9.5.
            foreach (string appFolder in appFolders)
            {
                Version folderVersion = GetVersionFromPath(appFolder);
                if (folderVersion != null)
                {
                    if (latestVersion == null || folderVersion > latestVersion)
                    {
                        latestVersion = folderVersion;
                    }
                }
            }

            if (latestVersion != null && shortcutVersion < latestVersion)
            {
                string stubPath = Path.Combine(installRoot, fileNameWithoutExtension + ".exe");
                if (File.Exists(stubPath))
                {
                    // Forwards the original arguments. Any argument containing a space, tab or
                    // quote is wrapped in quotes with inner quotes escaped, so my file becomes "my
                    // file".
                    string arguments =
                        string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(x =>
                            x.IndexOfAny(new[] {' ', '\t', '"'}) >= 0
                                ? "\"" + x.Replace("\"", "\\\"") + "\""
                                : x));
                    if (!string.IsNullOrEmpty(arguments))
                    {
                        arguments += " " + "--bad-shortcut-detected";
                    }
                    else
                    {
                        arguments = "--bad-shortcut-detected";
                    }

                    Process.Start(new ProcessStartInfo
                    {
                        FileName = stubPath,
                        Arguments = arguments,
                        UseShellExecute = true
                    });
                    // Ends the check with OperationCanceledException once the newer copy has been
                    // started. The first catch below rethrows it, so it reaches the caller instead
                    // of being logged.
                    throw new OperationCanceledException("Relaunching from latest version");
                }

                // Reached only when a newer version exists but the stub executable is missing.
                ShowOutdatedWarning(shortcutVersion, latestVersion);
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // Other failures, including errors from Process.Start, are only logged, and the
            // current instance keeps running.
            ErrorLogger.LogError("Version check failed", ex);
        }
    }

    private static Version GetVersionFromPath(string path)
    {
        try
        {
            // Uses the first app-x.y.z match in the path and ignores any fourth component. A
            // number too large for int is swallowed and gives null.
            Match match = Regex.Match(path, "app-(\\d+)\\.(\\d+)\\.(\\d+)");
            if (match.Success)
            {
                return new Version(int.Parse(match.Groups[1].Value),
                    int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value));
            }
        }
        catch
        {
        }

        return null;
    }

    private static void ShowOutdatedWarning(Version currentVersion, Version latestVersion)
    {
        MessageBox.Show(
            string.Format("You're running version {0} from an outdated shortcut.\n", currentVersion) +
            string.Format("Latest installed version is {0}\n\n", latestVersion) +
            "This usually happens with pinned taskbar shortcuts.\n\nTo fix:\n1. Unpin QualaFen from your taskbar\n2. Close this window\n3. Launch QualaFen from Start Menu\n4. Pin the new instance to taskbar",
            "Outdated Version Detected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }
}

internal sealed class GroupViewModel : ViewModelBase
{
    private readonly string _categoryKey;

    private readonly ObservableCollection<HotKeyItemViewModel> _entries;

    public GroupViewModel(string categoryKey,
        IEnumerable<HotKeyItemViewModel> entries)
    {
        _categoryKey = categoryKey;
        // Entries are copied at construction, so later changes to the passed sequence aren't
        // reflected.
        _entries = new ObservableCollection<HotKeyItemViewModel>(entries);
    }

    /// <summary>
    /// Looked up on every read, so raising the change notification is enough for bindings to show a
    /// new translation.
    /// </summary>
    public string Title => Loc.Get(_categoryKey);

    public ObservableCollection<HotKeyItemViewModel> Items => _entries;

    public void RefreshItems()
    {
        RaisePropertyChanged(() => Title);
        foreach (HotKeyItemViewModel entry in Items)
        {
            entry.RefreshName();
        }
    }
}
