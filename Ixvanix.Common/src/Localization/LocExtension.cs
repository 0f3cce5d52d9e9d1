using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixvanix.Common.Localization;

/// <summary>
/// Lets a XAML attribute, <c>TextBlock.Inlines</c> text, or any other
/// string-typed property value be written as a translation reference:
///
/// <code>
/// &lt;TextBlock Name="OverviewHeader" Text="{loc OverviewSection.Section.General}" /&gt;
/// </code>
///
/// <para><b>Binding path.</b><br />
/// The string <c>"[key]"</c> is used as a plain <c>Binding</c> path, with
/// <c>Source</c> pointed at <see cref="Loc.Current"/>, so it never resolves against the view's
/// own <c>DataContext</c>.
/// </para>
///
/// <para><b>Live language switching.</b><br />
/// Because the value is a binding (not a one-time lookup), switching languages at runtime
/// re-reads the service on each notification.
/// </para>
/// </summary>
[MarkupExtensionReturnType(typeof(string))]
public class LocExtension : MarkupExtension
{
    /// <summary>
    /// The translation key to look up, e.g. <c>OverviewSection.Section.General</c>.
    /// </summary>
    [ConstructorArgument("key")]
    public string Key { get; set; }

    /// <summary>
    /// Initializes a new instance with no key set.
    /// </summary>
    public LocExtension()
    {
    }

    /// <summary>
    /// Used by the XAML form {loc Some.Key}, where the positional argument becomes Key.
    /// </summary>
    public LocExtension(string key)
    {
        Key = key;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // An empty key gives an empty string, not a binding that would resolve to a blank value.
        if (string.IsNullOrEmpty(Key)) return string.Empty;

        // The path "[Key]" binds to the service's string indexer. Loc.Current is the wrapper and
        // never the swapped inner service, so bindings survive Set and follow
        // PropertyChanged(null) on a language switch.
        var binding = new Binding($"[{Key}]") { Source = Loc.Current, Mode = BindingMode.OneWay };

        // Delegating lets the Binding decide its own result, such as the binding expression on a
        // dependency property or the binding itself inside a template.
        return binding.ProvideValue(serviceProvider);
    }
}
