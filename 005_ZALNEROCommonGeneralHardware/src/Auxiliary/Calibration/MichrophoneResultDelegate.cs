/*
 * Callback signature that delivers a measured microphone gain as a double.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary.Calibration
{
    public delegate void MichrophoneResultDelegate(double gain);
}
