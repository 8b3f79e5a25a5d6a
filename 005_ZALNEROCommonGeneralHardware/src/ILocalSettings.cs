/*
 * Holds local settings as an XML element tree under a settable directory, with reload, save,
 * export and a reload event.
 */
#region

using System.Xml;

#endregion

namespace ZALNERO.Common.GeneralHardware
{
    public delegate void ReloadedDelegate();

    public interface ILocalSettings
    {
        string LocalSettingsDirectory { get; set; }
        XmlElement Root { get; }
        void Reload();
        void Save();

        void Export(XmlElement rootElement);

        event ReloadedDelegate SettingsReloaded;
    }
}
