/*
 * Two auxiliary calibration signals: ReferenceTone is 0 and Click is 1.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public enum SignalType
    {
        ReferenceTone,
        Click,
    }
}
