using System.ComponentModel;

namespace Ixvanix.Common.Localization;

public static partial class Loc
{
    private sealed partial class SwappableLocalization
    {
        /// <summary>
        /// Re-raises the inner service's change events as the wrapper's, so bindings follow a
        /// language switch.
        /// </summary>
        private void OnInnerPropertyChanged(object sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
    }
}
