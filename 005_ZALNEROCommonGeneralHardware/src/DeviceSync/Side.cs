/*
 * Flags enum in which Both is Left | Right, value 3.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System;

    [Flags]
    public enum Side
    {
        Unspecified = 0,
        Left = 1,
        Right = 2,
        Both = Left | Right
    }
}
