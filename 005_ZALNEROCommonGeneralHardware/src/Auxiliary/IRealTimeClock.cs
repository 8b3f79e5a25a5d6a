/*
 * Gets or sets the device clock as a DateTime.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;

    public interface IRealTimeClock
    {
        DateTime DateTime { get; set; }
    }
}
