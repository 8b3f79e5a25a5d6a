/*
 * Flags enum: None is 0, and CompleteControl | MonitorMode gives 3.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;

    [Flags]
    public enum PcControlMode
    {
        None = 0,
        CompleteControl = 1,
        MonitorMode = 2
    }
}
