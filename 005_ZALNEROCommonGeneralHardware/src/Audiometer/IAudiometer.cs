/*
 * Declares the enums, delegates and interfaces through which a client drives an audiometer. Two
 * virtual channels each expose two hardware channels plus tone switch, pulse and filter settings,
 * alongside monitors, talk-back and talk-forward microphones, wave playback and patient-response
 * events. Many enum values are bit masks, aliases or codes shared with other enums, so their exact
 * numbers matter when values are combined, cast or stored. Getters that return sub-objects carry
 * the Remote attribute with the Constant flag.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace ZALNERO.Common.GeneralHardware.Audiometer
{
    /// <summary>
    /// The high word follows MeasurementGroup: 0x40010002 &amp; GroupMask (0x7FFF0000) leaves
    /// 0x40010000, which is Calibration plus Audiometer, while Audiometer and DirectControl have
    /// the Calibration bit clear. Members without a value count on from the previous one, so
    /// CustomMaximumSetup is 0x40010003 and InputAttenuatorCalibration is 0x40010004.
    /// </summary>
    public enum MeasurementType
    {
        Audiometer = 0x00010001,
        TransducerCalibration = 0x40010002,
        CustomMaximumSetup,
        InputAttenuatorCalibration,
        DirectControl = 0x00010005
    }

    /// <summary>
    /// AutoLinear is Linear | NonLinear, that is 0x03, so a bit test for either Linear or NonLinear
    /// also matches it; the type has no Flags attribute, so other combinations such as 0x05 print
    /// as plain numbers.
    /// </summary>
    public enum FilterType
    {
        AutoLinear = FilterType.Linear | FilterType.NonLinear,
        Linear = 0x01,
        NonLinear = 0x02,
        EquivalentFreeField = 0x04
    }
    public enum FreeFieldMode
    {
        Monaural = 0,
        Binaural
    }

    /// <summary>
    /// Members count up from Manual = 0, so Undefined is 3 rather than the -1 that the HW enums
    /// use.
    /// </summary>
    public enum ExtendedRangeMode
    {
        Manual = 0,
        AllwaysOn,
        AllwaysOff,
        Undefined
    }


    /// <summary>
    /// Members without a value count up from the one before: Headset1Left is 1 and AuxSpeaker4
    /// reaches 14. BoneForehead jumps to 19, leaving 15 to 18 unnamed, and Headset4Left and
    /// Headset4Right follow Bone2 as 21 and 22. The ABRIS enum of the same name uses other numbers
    /// (there Headset1Left is 16), so values cannot be cast between the two.
    /// </summary>
    public enum OutputTransducer
    {
        Off = 0,
        Headset1Left = Off + 1,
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
        AuxSpeaker4,
        BoneForehead = 19,
        Bone2 = 20,
        Headset4Left,
        Headset4Right,
    }

    /// <summary>
    /// Some names share a value: PureTone and Tone are 1, NarrowBandNoise and NarrowBand are 3, and
    /// WaveFileLeft and Speech are 10. Such names compare equal, and ToString on those values may
    /// return either name.
    /// </summary>
    public enum SignalType
    {
        Off = 0,
        PureTone = 1, //presentTone
        Tone = 1, //presentTone
        WarbleTone = 2,
        NarrowBandNoise = 3,
        NarrowBand = 3,
        WhiteNoise = 4,
        SpeechNoise = 5,
        CD1 = 6,
        CD2 = 7,
        Mic1 = 8,
        Mic2 = 9,
        WaveFileLeft = 10,
        Speech = 10,
        WaveFileRight = 11,
        DuplicateOther = 12,
        InvertOther = 13,
        TalkForward = 14,
        SpeechNoiseIltass = 15,
        TenNoise = 16,
        Mic3 = 17,//auxMicrophone
        WhiteNoiseSpeech = 18,
        PediatricNoise = 19,
    }

    /// <summary>
    /// Even values are presses and odd values are releases; dividing by two gives 0 for the left
    /// button and 1 for the right, e.g. RightRelease 3 / 2 = 1.
    /// </summary>
    public enum PatientResponse
    {
        LeftPress = 0,
        LeftRelease = 1,
        RightPress = 2,
        RightRelease = 3
    }

    /// <summary>
    /// Values for tone switch
    /// </summary>
    public enum ToneSwitchMode
    {
        Present = 0,
        Interrupt = 1,
        Simultaneous = 2,
        Alternating = 3,
    }

    /// <summary>
    /// Values for secondary output filters
    /// </summary>
    [Flags]
    public enum SecondaryFilterType
    {
        None = 0,

        /// <summary>
        /// Each hearing-aid filter has its own bit, so several can be OR-ed together. The high-pass
        /// slopes sit on 0x04, 0x08, 0x10 and 0x2000, the low-pass ones on 0x80 through 0x1000, and
        /// bit 0x40 alone has no name.
        /// </summary>
        MasterHearingAidHighPass6 = 0x00000004,
        MasterHearingAidHighPass12 = 0x00000008,
        MasterHearingAidHighPass18 = 0x00000010,
        MasterHearingAidHfe = 0x00000020,
        MasterHearingAidLowPass6 = 0x00000080,
        MasterHearingAidLowPass12_1k5 = 0x00000100,
        MasterHearingAidLowPass18_2k = 0x00000200,
        MasterHearingAidLowPass12 = 0x00000400,
        MasterHearingAidLowPass18 = 0x00000800,
        MasterHearingAidLowPass24 = 0x00001000,
        MasterHearingAidHighPass24 = 0x00002000,
        /// <summary>
        /// HearingLossSimulatorOn is Off's 0x40000000 plus bit 0x40, so a HasFlag test for
        /// HearingLossSimulatorOff is true for On as well; only bit 0x40 tells the two apart.
        /// </summary>
        HearingLossSimulatorOff = 0x40000000,
        HearingLossSimulatorOn = 0x40000040
    }

    /// <summary>
    /// Values for pulse presentations
    /// </summary>
    public enum PulsePresentation
    {
        Off = 0,
        Single = 1,
        Multi = 2,
        MultiRandom = 3,
    }

    public enum PulseType
    {
        ToneSwitch,
        AmPulse
    }

    /// <summary>
    /// Both12 is 3, the same number as Left1Right2 | Left2Right1, although the type has no Flags
    /// attribute.
    /// </summary>
    public enum MonitorRouting
    {
        None = 0,
        Left1Right2 = 1,
        Left2Right1 = 2,
        Both12 = 3,
    }

    /// <summary>
    /// The stereo values are built by addition, not OR: InternalSpeakerStereo is 0x40 + 0x140 =
    /// 0x180, which does not contain the mono bit 0x40. Likewise HeadsetStereo is 0x30 without
    /// 0x08, and AssistantStereo is 0xC00 without 0x200. All sets every bit of the ushort.
    /// </summary>
    public enum MonitorOutput : ushort
    {
        None = 0,
        InternalSpeakerMono = 0x40,
        InternalSpeakerStereo = InternalSpeakerMono + 0x140,
        HeadsetMono = 0x08,
        HeadsetStereo = HeadsetMono + 0x28,
        AssistantMono = 0x200,
        AssistantStereo = AssistantMono + 0xA00,
        All = 0xffff,
    }

    public enum LevelMode
    {
        SPL = 0,
        HL,
    }


    public delegate void PatientResponseDelegate(PatientResponse response);
    public delegate void PlaybackEndedDelegate();

    public delegate void OnlineToneMeasCondDelegate(int OutputCh1, int InputCh1, int OutputCh2, int InputCh2,
        int PulseMode, int PresentationCh1, int PresentationCh2);

    public delegate void OnlineToneThressholdDelegate(int frequency, double intensity,
                                                double maskedIntensity, HWThresholdStatus Status, string transducer);

    /// <summary>
    /// Unlike IHardwareChannel's single-flag SoundChange, the SoundChange event here reports one
    /// flag per channel, and the Current getters return plain ints rather than enum values.
    /// </summary>
    public interface IMeasurementOnline : IMeasurement
    {
        event OnlineToneThressholdDelegate NewThresshold;
        event OnlineToneMeasCondDelegate NewMeasuringConditions;
        event OnlineSoundChangeDelegate SoundChange;
        event PatientResponseChangeDelegate PatientResponseChange;
        int GetMaxLevel(int frequency);
        int CurrentFrequency { get; }
        int CurrentLevelCh1 { get; }
        int CurrentLevelCh2 { get; }
        int CurrentOutputCh1 { get; }
        int CurrentInputCh1 { get; }
        int CurrentOutputCh2 { get; }
        int CurrentInputCh2 { get; }
        int CurrentPulseMode { get; }
        int CurrentPresentationCh1 { get; }
        int CurrentPresentationCh2 { get; }
        bool OnlineMode { get; set; }
    }

    public interface IPulseSettings
    {
        PulsePresentation PulsePresentation { get; set; }
        PulseType PulseType { get; set; }
        int OnTime { get; set; }
        int OffTime { get; set; }
        int MinRandomOffTime { get; set; }
        int MaxRandomOffTime { get; set; }
        double AmPulseLevel { get; set; }
        bool AmPulseOn { get; set; }
        int PulseDelayTime { get; set; }
    }

    public interface IHardwareChannel
    {
        bool ToneSwitch { get; set; }
        OutputTransducer Output { get; set; }
        SignalType SignalType { get; set; }
        /// <summary>
        /// Calibration.TransducerType is looked up from this namespace first, so it names the type
        /// in the Audiometer.Calibration namespace, not the ABRIS TransducerType.
        /// </summary>
        Calibration.TransducerType TransducerType { get; }
        double Level { get; set; }
        bool ExtendedRange { get; set; }
        int Frequency { get; set; }

        /// <summary>
        /// Level limits come per frequency through these two methods, while MinLevel and MaxLevel
        /// take no frequency argument.
        /// </summary>
        double GetMinLevel(int frequency);
        double GetMaxLevel(int frequency);
        double MinLevel { get; }
        double MaxLevel { get; }
        ExtendedRangeMode ExtendedRangeMode { get; }

        IEnumerable<int> CalibratedFrequencies { get; }
        IEnumerable<LevelInfo> MaxLevels{ get; }
        

        event VuMeterDelegate VuMeterData;
        event SoundChangeDelegate SoundChange;
        /// <summary>
        /// AmPulseChange reuses SoundChangeDelegate, so its handlers receive a single bool, just as
        /// SoundChange handlers do.
        /// </summary>
        event SoundChangeDelegate AmPulseChange;
    }

    /// <summary>
    /// Defines the properties related to the talkback microphone connected to the front (or end) of the audiometer device.
    /// </summary>
    public interface ITalkBack
    {
        double Level { get; set; }
        double MaxLevel { get; }
        double MinLevel { get; }
        bool SoundOn { get; set; }
    }

    /// <summary>
    /// Defines the properties related to the front microphone connected to the front (or end) of the audiometer device.
    /// </summary>
    public interface ITalkForward
    {
        SignalType SignalType { get; set; }
        bool SoundOn { get; set; }
        double Level { get; set; }
        LevelMode LevelMode { get; set; }
        bool AutoExtendedRange { get; set; }
        double MaxLevel { get; }
        OutputTransducer Output1 { get; set; }
        OutputTransducer Output2 { get; set; }
		bool ActivateAssitantRouting { get; set; }

        event VuMeterDelegate VuMeterData;
        event LevelChangedDelegate MicLevelChanged;
    }

    /// <summary>
    /// Declares SignalType, SoundOn and two events with the same signatures as ITalkForward but
    /// does not inherit from it, so the two interfaces are separate types and this one has no level
    /// or output members.
    /// </summary>
    public interface ITalkForwardIntercom
    {
        SignalType SignalType { get; set; }
        bool SoundOn { get; set; }

        event VuMeterDelegate VuMeterData;
        event LevelChangedDelegate MicLevelChanged;
    }

    public interface IVirtualChannel
    {
        IHardwareChannel HardwareChannel1 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        IHardwareChannel HardwareChannel2 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        ToneSwitchMode ToneSwitchMode { get; set; }
        IPulseSettings Pulse { get; }
        FilterType FilterType { get; set; }
        SecondaryFilterType SecondaryFilterType { get; set; }
        bool Mute { get; set; }
        LevelMode LevelMode { get; set; }

        /// <summary>
        /// These five members are write-only here; reading the current tone switch, level, signal,
        /// frequency or extended range goes through HardwareChannel1 or HardwareChannel2, whose
        /// same-named properties have getters.
        /// </summary>
        bool ToneSwitch {set;}
        double Level { set;}
        SignalType SignalType { set;}
        int Frequency { set;}
        bool ExtendedRange { set; }
        void SetHearingLossLevel(int frequency, double level);
    }
    
    public interface IMicrophoneSense
    {
        event MicrophoneChangeDelegate MicrophoneChangeEvent;
        SignalType CurrentMicrophone { get; }
        bool AutoSelectMicrophone { get; set; }

        /// <summary>
        /// CurrentMicrophone and the change delegate's argument are typed SignalType, the enum that
        /// also holds Mic1, Mic2 and Mic3.
        /// </summary>
        IEnumerable<SignalType> InvolvedTypes { get; }
    }

    public delegate void LevelChangedDelegate(double level);
    /// <summary>
    /// Interface of the monitor ... Name hiding such. Plase Do not modify, unless you know what you are doing...
    /// </summary>
    public interface IMonitor
    {
        double Level { get; set; }
        /// <summary>
        /// Monitoring is switched per hardware channel through this method and read back with
        /// GetMonitorStatus, separately from the On property.
        /// </summary>
        void SetMonitorStatus(bool monitorOn, IHardwareChannel hwChannel);
        bool GetMonitorStatus(IHardwareChannel hwChannel);
        bool On { get; set; }

        event LevelChangedDelegate LevelChanged;
    }

    public interface IMonitorOutput
    {
        IEnumerable<MonitorOutput> SupportedOutputs { get; }
        MonitorOutput Output { get; set; }

        bool SupportsExternalInput { get; }
        int ExternalInputMask { get; set; }

        bool SupportsMasterVolume { get; }
        double MasterVolume { get; set; }

        bool SupportsMonitorRouting { get; }
        MonitorRouting MonitorRouting { get; set; }
    }


    public delegate void SoundChangeDelegate(bool soundOn);
    public delegate void OnlineSoundChangeDelegate(bool Ch1SoundOn, bool Ch2SoundOn);
    public delegate void PatientResponseChangeDelegate(bool ResponseDown1, bool ResponseDown2);
    public delegate void VuMeterDelegate(double level);

    /// <summary>
    /// This method is called with the activated mic
    /// </summary>
    public delegate void MicrophoneChangeDelegate(SignalType microphone);
    /// <summary>
    /// Delegate of type RequestDataDelegate.
    /// </summary>
    public delegate void RequestDataDelegate(byte[] rawData);

    public interface IAudiometer : IMeasurement
    {
        IVirtualChannel VirtualChannel1 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        IVirtualChannel VirtualChannel2 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }

        void SwapVirtualChannelOutputs();        

        double WarbleFrequency { get; set; }
        double WarbleIntensity { get; set; }
        bool UseSharedPulsing { get; set; }
        bool UseMultiFrequency { get; set; }

        /// <summary>
        /// Input calibration is set and read per input, keyed by a SignalType value.
        /// </summary>
        void SetInputCalibration(SignalType input, double inputLevel);
        double GetInputCalibration(SignalType input);

        IMonitor Monitor1 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        IMonitor Monitor2 { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        IMonitorOutput MonitorOutput { get; }

		IMonitorOutput AssistantMonitorOutput { get; }

        ITalkBack TalkBack { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        ITalkForward TalkForward { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }
        ITalkForwardIntercom TalkForwardIntercom { [Attributes.Remote(Attributes.RemoteAttributeState.Constant)] get; }

        /// <summary>
        /// Wave data comes from a file path or from a Stream, each with a repeat flag; PlayWave,
        /// PauseWave and StopWave follow, and PlayBackEnded takes no arguments.
        /// </summary>
        void LoadWaveFile(string fileName, bool repeated);
        void LoadWaveStream(Stream dataStream, bool repeated);
        void StopWave();
        void PlayWave();
        void PauseWave();
        event PlaybackEndedDelegate PlayBackEnded;

        bool AutomaticPlayWave { get; set; }
        FreeFieldMode FreeFieldMode { get; set; }

        IEnumerable<SignalType> SupportedSignals { get; }
        IEnumerable<OutputTransducer> SupportedOutputs { get; }
        int SupportedOutputChannels { get; }

        bool GetSupportsLinear(OutputTransducer outputTransducer, SignalType signalType);
        bool GetSupportsEquivalentFreeField(OutputTransducer outputTransducer, SignalType signalType);
        /// <summary>
        /// The filter argument is a FilterType, where AutoLinear (3) is the combination of the
        /// Linear and NonLinear bits.
        /// </summary>
        IEnumerable<int> GetCalibratedFrequencies(OutputTransducer output, SignalType signalType, FilterType filterType);

        /// <summary>
        /// Handlers receive PatientResponse values, whose even/odd pattern separates presses from
        /// releases.
        /// </summary>
        event PatientResponseDelegate OnPatientResponse;
    }
}
