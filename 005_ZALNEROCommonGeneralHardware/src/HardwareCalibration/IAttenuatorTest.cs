/*
 * Drives an attenuator test. It lists the supported signals, inputs and outputs and exposes input
 * and output attenuator arrays. It also holds monitor and talk-back levels with two monitor
 * outputs, plus FFT step, point count and active state, with NewFft delivering measurements.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    using System.Collections.Generic;
    using ZALNERO.Common.GeneralHardware.Audiometer;
    using ZALNERO.Common.GeneralHardware.Auxiliary;
    using ZALNERO.Common.GeneralHardware.HitRem;

    public interface IAttenuatorTest : IMeasurement
    {
        IEnumerable<TestSignal> SupportedSignals { get; }

        /// <summary>
        /// Inputs and outputs are given as arrays of direct transducers, while SupportedSignals is
        /// an IEnumerable.
        /// </summary>
        DirectInputTransducer[] SupportedInputs { get; }

        DirectOutputTransducer[] SupportedOutputs { get; }

        IInputAttenuator[] Inputs { get; }

        IOutputAttenuator[] Outputs { get; }

        double MonitorLevel { get; set; }

        double TalkBackLevel { get; set; }

        IMonitorOutput MonitorOutput { get; }

        IMonitorOutput AssistantMonitorOutput { get; }

        double FftFrequencyStep { get; }

        int FftPoints { get; }

        bool FftActive { get; }

        event FftMultiInputsMeasurementDelegate NewFft;
    }
}
