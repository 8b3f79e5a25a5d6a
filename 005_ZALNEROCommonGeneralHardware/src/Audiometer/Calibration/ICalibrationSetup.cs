/*
 * Describes an audiometer's output calibration setup: supported outputs, allowed transducer types
 * per output, per-output transducer setups, free-field setup, Apply and LoadPreCalibration.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    using System.Collections.Generic;

    public interface ICalibrationSetup
    {
        IEnumerable<OutputTransducer> SupportedOutputs { get; }
        /// <summary>
        /// TransducerType here resolves to the enum declared in this same namespace.
        /// </summary>
        IEnumerable<TransducerType> GetSupportedTransducerTypes(OutputTransducer outputTransducer);
        ITransducerSetup GetTransducerSetup(OutputTransducer transducer);
        IFreeFieldSetup FreeFieldSetup { get; }
        void Apply();
        void LoadPreCalibration(IEnumerable<OutputTransducer> outputs);
    }
}
