/*
 * Reports which ErrorRange a value fell in, together with the limit as a double.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public delegate void MichrophoneRangeDelegate(ErrorRange errorRange, double limit);
}
