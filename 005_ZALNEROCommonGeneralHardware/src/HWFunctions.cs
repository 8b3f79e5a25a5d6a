/*
 * Declares legacy hardware enums, measurement group codes and tone and speech event delegates. It
 * also declares the interfaces for detecting and connecting hardware, creating measurements,
 * granting start requests with one active measurement, booting modules and remote control.
 */
#region

using System;
using System.Collections.Generic;
using ZALNERO.Common.GeneralHardware.DeviceSync;

#endregion

namespace ZALNERO.Common.GeneralHardware
{
    public enum HWTHCondidtion
    {
        Undefined = -1,
        Unaided,
        Aided
    }

    /// <summary>
    /// Counting starts at Undefined = -1, so Right is 0, Left is 1 and Off is 7.
    /// </summary>
    public enum HWOutputChannel2
    {
        Undefined = -1,
        Right,
        Left,
        Insert_Mask,
        FF1,
        FF2,
        InsertRight,
        InsertLeft,
        Off,
    }

    public enum HWToneInputChannel1
    {
        Undefined = -1,
        Tone,
        Wable_tone,
        NB,
    }

    public enum HWToneInputChannel2
    {
        Undefined = -1,
        Tone,
        NB,
        WN
    }

    public enum HWPulseType
    {
        Multi,
        Single,
        Continuous
    }

    public enum HWPresentationStateChannel2
    {
        Manual,
        Reverse,
        Simultanious,
        Alternate
    }

    /// <summary>
    /// Reverse is 2 here but 1 in HWPresentationStateChannel2, where 2 means Simultanious, so
    /// values cannot be cast from one enum to the other.
    /// </summary>
    public enum HWPresentationStateChannel1
    {
        Manual,
        Reverse = 2
    }

    /// <summary>
    /// WR1 restarts at 3, leaving 1 and 2 unnamed; WR2 and WR3 follow as 4 and 5.
    /// </summary>
    public enum HWSpeechMeasurementTypes
    {
        Undefined = -1,
        SRT,
        WR1 = 3,
        WR2,
        WR3
    }

    public enum HWSubMeasurementTypes
    {
        Undefined = -1,
        HL,
        MCL,
        UCL
    }

    public enum HWSpeechMaterial
    {
        Unknown = -1,
        Words,
        Numbers,
        Sentences
    }

    public enum HWSyllabic
    {
        Unknown = -1,
        SingleSyllabic,
        MultiSyllabic
    }

    public enum HWThresholdStatus
    {
        Undefined = -1,
        Heard,
        NotHeard,
        NoReaction,
        HeardCenter,
        HeardRight,
        HeardLeft,
        CouldNotTest
    }

    /// <summary>
    /// Despite the Flags attribute, the groups in the high word are numbered rather than single
    /// bits: DPOAE 0x00030000 equals Audiometer | Impedance, so HasFlag(Audiometer) is true for it.
    /// Masking with GroupMask keeps the group and the Calibration bit; for example 0x40050001 &amp;
    /// 0x7FFF0000 gives 0x40050000, the ABR group with Calibration set.
    /// </summary>
    [Flags]
    public enum MeasurementGroup
    {
        Calibration = 0x40000000,
        Audiometer = 0x00010000,
        Impedance = 0x00020000,
        DPOAE = 0x00030000,
        VNG = 0x00040000,
        ABR = 0x00050000,
        WBR = 0x00060000,
        HITREM = 0x00070000,
        TEOAE = 0x00080000,
        GroupMask = 0x7FFF0000
    }

    public delegate void NewToneMeasurementDelegate(HWEarSide side, HWConductionTypes conduction,
        HWSubMeasurementTypes measurementtype, HWInputTypes signalCh1, HWInputTypes signalCh2, HWPulseType presentation);

    /// <summary>
    /// Same parameters as OnlineToneThressholdDelegate, yet a separate delegate type, so a handler
    /// stored in one cannot be assigned to the other without wrapping.
    /// </summary>
    public delegate void NewToneThressholdDelegate(int frequency, double intensity, double maskedIntensity,
        HWThresholdStatus Status, string transducer);

    public delegate void NewSpeechMeasurementConditionDelegate(HWEarSide side, HWTHCondidtion condition,
        HWConductionTypes conduction, HWSpeechMeasurementTypes speechMeasurement,
        HWSubMeasurementTypes measurementsubtype, HWInputTypes signalCh1, HWInputTypes signalCh2);

    public delegate void NewSpeechThressholdDelegate(double intensity, double maskedIntensity, int score, int words, int status);

    public interface IGeneralHardware
    {
        /// <summary>
        /// Serial numbers are long, matching Serial, Connect and the SerialIds values.
        /// </summary>
        IList<long> DetectedHardware { get; }
        long Serial { get; }
        bool Connected { get; }
        bool Connect(long serialnumber);
        void Disconnect();
        ConnectionType ConnectionType { get; }
        string ProductName { get; }
        T CreateMeasurement<T>();
        IMeasurement RunningMeasurement { get; }
        T GetInterface<T>();
        bool GetFeatureSupported(string name);

        event ConnectionLostDelegate ConnectionLost;
    }

    /// <summary>
    /// Repeats the two generic methods of IGeneralHardware.
    /// </summary>
    public interface IMeasurementFactory
    {
        T GetInterface<T>();
        T CreateMeasurement<T>();
    }

    public interface IMeasurementLogic
    {
        bool RequestStart(IMeasurement measurement);
        void StopMeasurement(IMeasurement measurement);
        IMeasurement ActiveMeasurement{get;}
    }

    public interface IMeasurementLegacyTone : IMeasurement
    {
        event NewToneMeasurementDelegate NewMeasCond;
        event NewToneThressholdDelegate NewThresshold;
    }

    /// <summary>
    /// Both legacy interfaces name their events NewMeasCond and NewThresshold but with different
    /// delegate types, so a class implementing both must implement at least one pair explicitly.
    /// </summary>
    public interface IMeasurementLegacySpeech : IMeasurement
    {
        event NewSpeechMeasurementConditionDelegate NewMeasCond;
        event NewSpeechThressholdDelegate NewThresshold;
    }

    public interface IBoot
    {
        void Reset();
        void Boot(ModuleId id);
        bool IsDeviceBooted { get; }
        ModuleId BootedModuleId { get; }
    }

    public interface IRemoteControl
    {
        bool RemoteControled { get; set; }
    }

    public interface ISetTestEar
    {
        void SetTestEarSide(Ear ear);
    }
}
