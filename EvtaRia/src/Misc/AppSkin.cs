/*
 * Holds one process-wide skin name, starting as "Dark", and notifies subscribers through
 * SkinChanged whenever ChangeSkin sets a different value.
 */
using System;

namespace EvtaRia.Misc
{
    /// <summary>The current colour skin ("Light" or "Dark"); listeners re-theme on SkinChanged.</summary>
    public sealed class AppSkin
    {
        public static AppSkin Current { get; } = new AppSkin();

        public string Skin { get; private set; } = "Dark";
        public bool IsLight => Skin == "Light";
        public bool IsDark => !IsLight;

        public event EventHandler SkinChanged;

        public void ChangeSkin(string skin)
        {
            // Null, empty or unchanged names are ignored, so SkinChanged fires only on a real
            // change.
            if (string.IsNullOrEmpty(skin) || skin == Skin) return;
            Skin = skin;
            SkinChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
