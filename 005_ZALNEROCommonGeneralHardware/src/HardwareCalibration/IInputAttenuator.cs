namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    using ZALNERO.Common.GeneralHardware.Audiometer;

    /// <summary>
    /// One input attenuator with FFT and VU meter.
    /// </summary>
    public interface IInputAttenuator
    {
        DirectInputTransducer Input { get; set; }

        /// <summary>
        /// Gets or sets the damping in dB.
        /// </summary>
        double Damping { get; set; }

        /// <summary>
        /// Gets the maximum settable damping for this input.
        /// </summary>
        double MaximumDamping { get; }

        /// <summary>
        /// Includes this input in FFT measurement.
        /// </summary>
        bool MeasureFft { get; set; }

        event VuMeterDelegate VuMeterData;
    }
}
