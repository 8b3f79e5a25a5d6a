/*
 * Shoulder box kinds stored as a short; Undefined is -1 and Disconnected is 0.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum ShoulderBoxStatus : short
    {
        Undefined = -1,
        Disconnected = 0,
        Imp = 1,
        Abr = 2
    }
}
