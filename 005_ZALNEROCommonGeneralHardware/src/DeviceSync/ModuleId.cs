/*
 * Module identifiers spaced 0x10000 apart, such as AUD at 65536, so their low 16 bits are zero;
 * 0x80000 and 0x90000 are unassigned.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public enum ModuleId
    {
        Undefined = 0,

        AUD = 0x10000,
        IMP = 0x20000,
        TEOAE = 0x30000,
        DPOAE = 0x40000,
        HIT = 0x50000,
        REM = 0x60000,
        VNG = 0x70000,
        ABRIS = 0xA0000,
    }
}
