/*
 * Reads and writes firmware as streams and reports the version held in the hardware or in given
 * data.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System.IO;

    public interface IFirmware
    {
        Stream Read();
        void Write(Stream data);

        string VersionInHardware();
        string VersionInData(Stream data);
    }
}
