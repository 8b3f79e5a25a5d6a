/*
 * Handles file and directory access by path string: listing names, reading and writing whole files
 * as byte arrays, and deleting or creating them. GetFolderPath turns a DirectoryLocation into a
 * path.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IFileHandler
    {
        bool UsesRemoteFileBrowser { get; }

        string GetFolderPath(DirectoryLocation location);

        string[] GetDirectoryNames(string path);

        string[] GetFileNames(string path);

        string[] GetFileNames(string path, string filter);

        byte[] GetFile(string path);

        void SetFile(string path, byte[] data);

        void DeleteFile(string path);

        void CreateDirectory(string path);

        void DeleteDirectory(string path);
    }
}
