/*
 * Configures free-field calibration: a transducer type from SupportedTypes, a configuration, and
 * an integer angle kept per output through a get/set method pair.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    using System.Collections.Generic;

    public interface IFreeFieldSetup : ICalibrationNode
    {
        IEnumerable<TransducerType> SupportedTypes { get; }
        TransducerType TransducerType { get; set; }
        FreeFieldConfiguration FreeFieldConfiguration { get; set; }
        int GetFreeFieldAngle(OutputTransducer outputTransducer);
        void SetFreeFieldAngle(OutputTransducer outputTransducer, int angle);
    }
}
