/*
 * Callback signature carrying the probe and shoulder box on-states together.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void ProbeShoulderBoxStatusChangedDelegate(bool probeStatusOn, bool shoulderBoxStatusOn);
}
