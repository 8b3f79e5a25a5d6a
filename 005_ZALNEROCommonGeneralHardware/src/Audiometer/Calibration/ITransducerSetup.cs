/*
 * Holds one transducer's type and serial string; Linearized is read-only.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    public interface ITransducerSetup
    {
        TransducerType TransducerType { get; set; }
        string Serial { get; set; }
        bool Linearized { get; }
    }
}
