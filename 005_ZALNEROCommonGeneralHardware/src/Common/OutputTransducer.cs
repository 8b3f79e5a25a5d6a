/*
 * Enumerates output transducers and, in a second enum, transducer types. Both are numbered
 * implicitly from 0, so OutputTransducer runs from Off at 0 to AuxSpeaker4 at 35, 36 members in
 * all.
 */
namespace ZALNERO.Common.GeneralHardware.Common
{
    public enum OutputTransducer
    {
        Off,
        TestboxSpeaker,
        TestboxSpeakerExternal,
        InsituLeft,
        InsituRight,
        FreeFieldLine1,
        FreeFieldLine2,
        FreeFieldPower1,
        FreeFieldPower2,
        SpLine1,
        SpLine2,
        SpLine3,
        SpLine4,
        SpPower1,
        SpPower2,
        SpPower3,
        SpPower4,
        DirectionalSpeakerLeft,
        DirectionalSpeakerRight,
        ProbeCh2,
        ProbeIpsi,
        ContraPhone,
        /// <summary>
        /// Headset1Left is 22 here but 1 in DirectOutputTransducer, so map between the two enums by
        /// name, not by casting.
        /// </summary>
        Headset1Left,
        Headset1Right,
        Headset2Left,
        Headset2Right,
        Headset3Left,
        Headset3Right,
        Bone, 
        InsertMasking,
        FreeFieldLeft,
        FreeFieldRight,
        AuxSpeaker1,
        AuxSpeaker2, 
        AuxSpeaker3,
        AuxSpeaker4
    }

    /// <summary>
    /// Shares member names with Audiometer.Calibration.TransducerType but not their order:
    /// FreeFieldLine is 11 here and 14 there.
    /// </summary>
    public enum TransducerType
    {
        Undefined,
        TDH39,
        HDA200,
        HDA280,
        EAR3A,
        EAR5A,
        CIR22,
        B71,
        KH10,
        KossR80,
        FreeFieldPower,
        FreeFieldLine,
        FreeFieldSpeaker,
        BeraPhone,
        CIR55,
        IowProbe,
        EARABR,
        EarCupSanibel,
        DD45,
    }
}
