/*
 * Holds the PC control mode; TrySetPcControlMode returns a bool result.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IPcControlMode
    {
        PcControlMode PcControlMode { get; set; }

        bool TrySetPcControlMode(PcControlMode newPcControlMode);
    }
}
