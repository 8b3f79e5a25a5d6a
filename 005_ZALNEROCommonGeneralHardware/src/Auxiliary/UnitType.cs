/*
 * Unit kinds stored as a short, with distinct power-of-two values 1, 2, 4 and 8.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum UnitType : short
    {
        Probe = 1,
        Shoulderbox = 2,
        Mainboard = 4,
        PreAmpTransducer = 8
    }
}
