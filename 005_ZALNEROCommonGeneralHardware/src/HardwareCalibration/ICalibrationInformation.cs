/*
 * The last calibration date is read-only; the next date and the contact are settable.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    using System;

    public interface ICalibrationInformation
    {
        DateTime LastCalibrationDate { get; }

        DateTime NextCalibrationDate { get; set; }

        string CalibrationContact { get; set; }
    }
}
