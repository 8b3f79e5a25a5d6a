/*
 * Folder kinds that IFileHandler.GetFolderPath maps to path strings.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum DirectoryLocation
    {
        Application,
        Calibration,
        WaveFiles,
        User,
        ClientData,
        UserWaveFiles
    }
}
