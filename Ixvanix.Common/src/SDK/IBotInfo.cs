using System;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Describes a bot so it can be listed and built: the bot's type, its settings type, and the
    /// view model type used to edit those settings.
    /// </summary>
    public interface IBotInfo
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the type of the bot.
        /// </summary>
        /// <value>
        /// The type of the bot.
        /// </value>
        Type BotType { get; }

        /// <summary>
        /// Gets the type of the settings.
        /// </summary>
        /// <value>
        /// The type of the main setting.
        /// </value>
        Type SettingsType { get; }

        /// <summary>
        /// Gets the type of the bot settings.
        /// </summary>
        /// <value>
        /// The type of the bot settings.
        /// </value>
        Type BotSettingsViewModel { get; }
    }
}
