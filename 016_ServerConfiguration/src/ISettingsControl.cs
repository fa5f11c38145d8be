using System;
using DRAVAVAN.ServerSettings;

namespace ServerConfiguration
{
    /// <summary>
    /// A panel of the ServerConfigurationDialog: LoadSettings fills it from the document (tag
    /// names the part it edits), SaveSettings writes its fields back into that document.
    /// </summary>
    public interface ISettingsControl
    {
        event EventHandler ValueChange;

        void LoadSettings(AppSettings doc, object tag);

        void SaveSettings();
    }
}
