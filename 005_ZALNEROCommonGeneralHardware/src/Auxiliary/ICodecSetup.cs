/*
 * Reads and writes codec registers by int id; SetPage selects a page by id, and ReadAll returns a
 * list of byte arrays.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System.Collections.Generic;

    public interface ICodecSetup
    {
        List<byte[]> ReadAll();
        byte[] ReadSingleReg(int regId);
        void SetPage(int pageId);
        void SetSingleReg(int regId, int value);
    }
}
