/*
 * Maps each supported output to a transducer type through an indexer, reports the cable type, and
 * offers ProgramCableType, Apply and Reload.
 */
namespace ZALNERO.Common.GeneralHardware.Common.Calibration
{
    using System.Collections.Generic;
    using OutT = ZALNERO.Common.GeneralHardware.Common.OutputTransducer;
    using TransT = ZALNERO.Common.GeneralHardware.Common.TransducerType;

    public interface ICalibrationSetup
    {
        IEnumerable<OutT> SupportedOutputs { get; }
        IEnumerable<TransT> GetSupportedTransducerTypes(OutT outputTransducer);
        TransT this[OutT output] { get; set; }
        CableType CableType { get; }
        /// <summary>
        /// The unqualified TransducerType resolves through the enclosing namespace to the same enum
        /// as the TransT alias.
        /// </summary>
        void ProgramCableType(CableType cableType, TransducerType transducerType);
        void Apply();
        void Reload();
    }
}
