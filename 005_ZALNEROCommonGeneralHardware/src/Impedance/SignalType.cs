/*
 * Impedance stimulus kinds numbered like ReflexStimulusType, plus Undefined at -1.
 */
namespace ZALNERO.Common.GeneralHardware.Impedance
{
    public enum SignalType
    {
        Undefined = -1, PureTone = 0, NarrowBand = 1, LowPass = 2, HighPass = 4, BroadBand = 8
    };
}
