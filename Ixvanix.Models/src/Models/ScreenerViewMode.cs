/*
 * Serializable enum of two screener layouts; Compact is zero and so the default, though
 * SettingsScreener's property falls back to Relaxed.
 */
using System;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public enum ScreenerViewMode
    {
        Compact,
        Relaxed,
    }
}
