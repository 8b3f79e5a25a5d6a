/*
 * Lists the audiometer transducer types, numbered implicitly from 0 in declaration order, so
 * inserting a member renumbers every later one.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    using ZALNERO.Common.GeneralHardware.Common.Calibration;

    /// <summary>
    /// The TransducerType in the Common namespace orders its members differently: FreeFieldSpeaker
    /// is 15 here and 12 there, so convert between the two by name.
    /// </summary>
    public enum TransducerType
    {
        Undefined,
        TDH39,
        HDA200,
        HDA280,
        B71,
        A20,
        EAR3A,
        EAR5A,
        CIR22,
        KossR80,
        Holmco8103,
        DD45,
        BKH10,
        FreeFieldPower,
        FreeFieldLine,
        FreeFieldSpeaker,
        B71Forehead,
        TDH50,
        TDH50ArtificialEar,
        DD45ArtificialEar,
        EAR3AEarSimulator,
        EAR3AHighImpedance,
        EAR3AHighImpedanceEarSimulator,
        B71HighImpedance,
        B71HighImpedanceForehead,
    }
}
