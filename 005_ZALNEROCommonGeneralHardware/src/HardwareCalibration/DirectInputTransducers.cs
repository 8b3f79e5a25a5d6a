/*
 * Enumerates direct input and output transducers in hex blocks. Inputs use low values for
 * microphones, CD and talk-back, 0x101 for talk-forward, and 0x200 upward for testbox, in-situ and
 * coupler channels. Outputs use low values for headsets, bone and free field, 0x200 for testbox
 * and in-situ, 0x300 for loops and 0x400 upward for auxiliary speakers.
 */
namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public enum DirectInputTransducer
    {
        Off,
        Mic1,
        Mic2,
        CD1,
        CD2,
        TalkBack,
        Mic3,
        TalkForward = 0x101,
        TestboxReference = 0x200,
        /// <summary>
        /// Members after an explicit value continue from it, so TestboxCoupler is 0x201 (513), up
        /// to BkGrassCoupler at 0x209 (521).
        /// </summary>
        TestboxCoupler,
        InsituReferenceLeft,
        InsituReferenceRight,
        InsituMeasureLeft,
        InsituMeasureRight,
        AuxCoupler1,
        AuxCoupler2,
        BkGrassReference,
        BkGrassCoupler
    }

    public enum DirectOutputTransducer
    {
        Off,
        Headset1Left,
        Headset1Right,
        Headset2Left,
        Headset2Right,
        Headset3Left,
        Headset3Right,
        Bone,
        InsertMasking,
        FreeFieldLine1,
        FreeFieldLine2,
        FreeFieldPower1,
        FreeFieldPower2,
        FreeFieldLine3,
        FreeFieldLine4,
        FreeFieldPower3,
        FreeFieldPower4,
        Bone2,
        Headset4Left,
        Headset4Right,
        TestboxSpeaker = 0x200,
        TestboxSpeakerExternal,
        /// <summary>
        /// The directional pair jumps to 0x211 and 0x212, while the in-situ pair returns to 0x203
        /// and 0x204, so values here do not follow declaration order.
        /// </summary>
        TestboxDirectionalLeft = 0x211,
        TestboxDirectionalRight = 0x212,
        InsituSpeakerLeft = 0x203,
        InsituSpeakerRight = 0x204,
        TestboxLoop = 0x300,
        FreeFieldLoop,
        AuxSpeaker1Line = 0x400,
        AuxSpeaker2Line,
        AuxSpeaker3Line,
        AuxSpeaker4Line,
        /// <summary>
        /// The power variants sit 0x10 above the line variants: AuxSpeaker1Line is 0x400 and
        /// AuxSpeaker1Power is 0x410.
        /// </summary>
        AuxSpeaker1Power = 0x410,
        AuxSpeaker2Power,
        AuxSpeaker3Power,
        AuxSpeaker4Power
    }
}
