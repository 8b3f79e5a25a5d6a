/*
 * Groups hardware calibration values: a DAC offset, lists of input and output attenuator
 * calibrations, monitor and talkback attenuators, and settable offset and gain pairs for battery
 * voltage and current.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    using System.Collections.Generic;

    public interface IHardwareCalibration
    {
        short DacOffset { get; }

        IList<IAttenuatorCalibration> InputAttenuators { get; }

        IList<IAttenuatorCalibration> OutputAttenuators { get; }

        IAttenuatorCalibration MonitorAttenuator { get; }

        IAttenuatorCalibration TalkbackAttenuator { get; }

        short BatteryVoltageOffset { get; set; }

        float BatteryVoltageGain { get; set; }

        short BatteryCurrentOffset { get; set; }

        float BatteryCurrentGain { get; set; }
    }
}
