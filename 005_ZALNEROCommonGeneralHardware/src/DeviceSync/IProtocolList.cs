/*
 * Backs up protocols to, and restores them from, a named file.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public interface IProtocolList
    {
        void BackupProtocols(string fileName);
        void RestoreProtocols(string fileName);
    }
}
