/*
 * The application's user settings store. It declares no settings of its own; the main window
 * calls Default.Save() when it closes, which writes the user configuration file.
 */
using System.Configuration;

namespace GetManySubmits.Properties
{
    /// <summary>
    /// One shared, thread-safe instance of the settings store.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());
    }
}
