/*
 * Holds a custom maximum for one output, signal and frequency, with an Active switch and the
 * standard it uses; Apply commits it.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    public interface ICustomMaximum : IMeasurement
    {
        bool Active { get; set; }

        IAudiometerStandard Standard { get; }

        OutputTransducer Output { get; set; }
        SignalType Signal { get; set; }
        int Frequency { get; set; }
        double Level { get; set; }
        int Maximum { get; set; }

        void Apply();
    }
}
