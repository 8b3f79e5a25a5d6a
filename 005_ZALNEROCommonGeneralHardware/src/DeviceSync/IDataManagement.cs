/*
 * Manages a device data card: formatting, backup to and restore from a directory, and reading and
 * writing files by the int ids listed in FileIds.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System.Collections.Generic;
    using System.IO;

    public interface IDataManagement
    {
        void FormatDataCard();

        void BackupData(string destinationDirectory);

        void RestoreData(string sourceDirectory);

        Stream ReadFile(int fileId);

        void WriteFile(Stream data, int fileId);

        string GetFileName(int fileId);

        IEnumerable<int> FileIds { get; }
    }
}
