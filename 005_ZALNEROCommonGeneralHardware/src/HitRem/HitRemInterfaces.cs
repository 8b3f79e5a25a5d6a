/*
 * Measurement contracts and codes for this namespace: enums for signals, transducers, reference
 * methods, errors and warnings; IHitRemBase, from which each measurement interface here derives,
 * directly or through ITripleFrequencyMeasurement or ISweepMeasurement; and service interfaces for
 * monitoring, RMS metering, linearization, substitution references, pre-recorded coupler data and
 * hardware settings. A client sets the shared IHitRemBase properties plus the type-specific ones
 * and receives results through delegate events. Several of these events pass a reference level
 * beside a measured level.
 */
namespace ZALNERO.Common.GeneralHardware.HitRem
{
    using System.Collections.Generic;
    using ZALNERO.Common.GeneralHardware.Audiometer;


    /// <summary>
    /// Measurement codes run from 0x70001 to 0x7000A, and calibration codes are 0x40000000 plus
    /// 0x7000A to 0x7000F. The impedance and hardware-calibration namespaces declare enums of the
    /// same name, so code importing more than one must qualify it.
    /// </summary>
    public enum MeasurementType
    {
        AttackRelease = 0x70001,
        Distortion = 0x70002,
        EqInputNoise = 0x70003,
        Fft = 0x70004,
        InputOutput = 0x70005,
        Rms = 0x70006,
        SingleFrequency = 0x70007,
        Sweep = 0x70008,
        MultiInputFft = 0x70009,
        DelayFft = 0x7000A,
        
        // Calibration
        TubeCalibration = 0x4007000A,
        HardwareInputCalibration = 0x4007000B,
        MicrophoneCalibration = 0x4007000C,
        LoopCalibration = 0x4007000D,
        PreRecordedDataCalibration = 0x4007000E,
        BatterySimulatorCalibration = 0x4007000F,
    }

    /// <summary>
    /// GeneralError is pinned at -1, so None falls to 0 and the later members count on implicitly
    /// from 1 (ReferenceMicrophoneRemoved) to 7 (SubstitutionLevelOutOfRange); inserting a member
    /// renumbers everything after it.
    /// </summary>
    public enum ErrorCode
    {
        GeneralError = -1,
        None,
        ReferenceMicrophoneRemoved,
        CouplerMicrophoneRemoved,
        SpeakerRemoved,
        ProbeLeftMicrophoneRemoved,
        ProbeRightMicrophoneRemoved,
        MaxLevelReached,
        SubstitutionLevelOutOfRange,
    }

    /// <summary>
    /// Values are explicit and not contiguous: Off to SpeechNoise are 0 to 5, then 10, 11 and 18 to
    /// 21. Mic1 to CD2 keep 6 in the low 16 bits under upper words 1 to 4, and SpeechNoiseIltass
    /// keeps 10 under upper word 1.
    /// </summary>
    public enum SignalType
    {
        Off=0,
        PureTone=1,
        WarbleTone=2,
        NarrowBandNoise=3,
        WhiteNoise=4,
        SpeechNoise=5,
        WaveFileLeft=10,
        WaveFileRight=11,
        PinkNoise=18,
        Chirp=19,
        WhiteNoiseBandLimited = 20,
        PseudoRandomNoise = 21,
        SpeechNoiseIltass=0x1000A,
        Mic1=0x10006,
        Mic2=0x20006,
        CD1=0x30006,
        CD2=0x40006,
    }

    /// <summary>
    /// Values are implicit: Off is 0, SplProbeRight is 12, the three loop entries are 13 to 15 and
    /// TestboxSkullSimulator is 16, so reordering or inserting changes every later number.
    /// </summary>
    public enum InputTransducer
    {
        Off,
        TestboxReference,
        TestboxCoupler,
        InsituReferenceLeft,
        InsituReferenceRight,
        InsituMeasureLeft,
        InsituMeasureRight,
        AuxCoupler1,
        AuxCoupler2,
        BkGrassReference,
        BkGrassCoupler,
        SplProbeLeft,
        SplProbeRight,

        TestboxLoop,
        FreeFieldLoop,
        TmfsLoop,

        TestboxSkullSimulator
    }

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
        Headset1Left,
        Headset1Right,
        Headset2Left,
        Headset2Right
    }

    /// <summary>
    /// OnlineRegulation is 0 and each other member is a single bit: SubstitutionReplay 2,
    /// SubstitutionReference 4, ManualReference 8 and ReferenceTone 4096. Declaration order does
    /// not follow value order.
    /// </summary>
    public enum ReferenceMethod
    {
        OnlineRegulation = 0,
        SubstitutionReference = 1 << 2,
        SubstitutionReplay = 1 << 1,
        ManualReference = 1 << 3,
        ReferenceTone = 1 << 12
    }

    public enum WarningCode
    {
        None,
        TooMuchNoise,
        CurveOutOfLimits
    }

    public delegate void WarningDelegate(WarningCode warningCode);

    /// <summary>
    /// Settings and events inherited by every measurement interface below, so the common stimulus,
    /// transducer and run settings can be configured without knowing the concrete measurement.
    /// </summary>
    public interface IHitRemBase : IMeasurement
    {
        SignalType SignalType { get; set; }
        int Frequency { get; set; }
        double WarbleIntensity { get; set; }
        double WarbleFrequency { get; set; }
        double InputLevel { get; set; }
        double CoilCurrent { get; set; }
        OutputTransducer OutputTransducer { get; set; }
        InputTransducer RefenceTransducer { get; set; }
        InputTransducer MeasuringTransducer { get; set; }
        Battery BatterySimulator { get; set; }

        bool Continuous { get; set; }
        int ContinuousDelay { get; set; }

        int Precondition { get; set; }
        int MeasurementCount { get; set; }
        bool IgnoreNoise { get; set; }
        bool UseRmsMeter { get; set; }

        /// <summary>
        /// Tolerance with which the reference
        /// has to reach the input level before
        /// the measurement is started in dB.
        /// </summary>
        double ReferenceTolerance { get; set; }

        /// <summary>
        /// True if there is a substitution reference
        /// from a loop calibration.
        /// </summary>
        bool HasSubstitutionReference { get; }

        /// <summary>
        /// Interface to the monitoring
        /// functionality.
        /// </summary>
        IMonitor Monitor { get; }
        ReferenceMethod ReferenceMethod { get; set; }

        CorrectionCurve CustomCorrectionCurve { get; set; }

        /// <summary>
        /// Sets a level limit for one frequency, while SetMeasuringBroadbandMaxLevel sets a single
        /// limit that is not tied to a frequency.
        /// </summary>
        void SetMeasuringMaxLevel(int frequency, double maxLevel);
        void SetMeasuringBroadbandMaxLevel(double maxLevel);

        event BatteryCurrentDelegate BatteryCurrent;
        event WarningDelegate Warning;
    }

    public interface IMonitor
    {
        bool Active { get; set; }
        double Level { get; set; }
    }

    /// <summary>
    /// Extra signal source exposed by IFftMeasurement.AuxiliarySignal, with its own on/off switch,
    /// level, input damping, signal choice and a VU meter event.
    /// </summary>
    public interface IAuxiliarySignal
    {
        bool Active { get; set; }

        double InputDamping { get; set; }
        double Level { get; set; }
        SignalType SignalType { get; set; }

        event VuMeterDelegate VuMeterData;
    }

    /// <summary>
    /// The first two delegates pair a reference level with a measured level, and the second also
    /// tags the pair with a frequency. The distortion delegate splits total, 2nd and 3rd order
    /// values, and the RMS meter delegate passes one array.
    /// </summary>
    public delegate void SimpleMeasurementDelegate(double referenceLevel, double measuredLevel);
    public delegate void FrequencyMeasurementDelegate(int frequency, double referenceLevel, double measuredLevel);
    public delegate void NewDistorsionMeasurementDelegate(double distortionTotal, double distortion2ndOrder, double distortion3rdOrder);
    public delegate void RmsMeterMeasurementDelegate(double[] measured);
    public delegate void BatteryCurrentDelegate(int frequency, double current);

    public interface IRmsMeter
    {
        IList<InputTransducer> MeasuringTransducers { get; set; }

        event RmsMeterMeasurementDelegate RmsMeterMeasurement;
    }

    /// <summary>
    /// The parameterless DeleteLinearization takes no transducers, while the overload names one
    /// input and output pair. AutomaticLinearization is a separate switch.
    /// </summary>
    public interface ILinearizationManager
    {
        bool AutomaticLinearization { get; set; }

        void DeleteLinearization();
        void DeleteLinearization(InputTransducer input, OutputTransducer output);
    }

    public interface ISubstitutionReferenceManager
    {
        void DeleteSubstitutionReference();
        void DeleteSubstitutionReference(InputTransducer input, OutputTransducer output);
    }

    /// <summary>
    /// Reads pre-recorded data keyed by level, signal, input and output.
    /// IPreRecordedDataCalibration exposes the same Level, SignalType and InputTransducer settings
    /// together with a PreRecordedData array.
    /// </summary>
    public interface IPreRecordedCoupler
    {
        double[] ReadPreRecordedData(int level, SignalType signal, InputTransducer input, OutputTransducer output);
    }

    #region Input Output measurement

    public interface IInputOutputMeasurement : IHitRemBase
    {
        double Resolution { get; set; }
        double StartLevel { get; set; }
        double StopLevel { get; set; }
        double StimulusSpeed { get; set; }

        event SimpleMeasurementDelegate NewMeasurement;
    }

    #endregion


    #region Harmonic Distortion measurement

    /// <summary>
    /// Raises three distortion events of the same delegate type, for the standard, alternate and
    /// alternate-in-dB calculations, besides the FFT spectrum event. FrequencyStep and
    /// SingleMeasurementTime are read-only.
    /// </summary>
    public interface IHarmonicDistortionMeasurement : IHitRemBase
    {
        double FrequencyStep { get; }
        int SingleMeasurementTime { get; }

        event FftMeasurementDelegate NewFftMeasurement;
        event NewDistorsionMeasurementDelegate NewMeasurement;
        event NewDistorsionMeasurementDelegate NewMeasurementAlternateCalculation;
        event NewDistorsionMeasurementDelegate NewMeasurementAlternateCalculationIndB;
    }

    #endregion


    #region Intermodulated Distortion measurement

    public interface IIntermodulatedDistortionMeasurement : IHitRemBase
    {
        int FrequencyDistance { get; set; }
        double FrequencyStep { get; }
        int SingleMeasurementTime { get; }

        event FftMeasurementDelegate NewFftMeasurement;
        event NewDistorsionMeasurementDelegate NewMeasurement;
    }

    #endregion


    #region FFT measurement

    /// <summary>
    /// Each non-zero value is the denominator of its octave fraction, so OneSixthOctave is 6, and
    /// None is 0. SweepResolution uses the same numbers.
    /// </summary>
    public enum FftCorrectionMethod
    {
        None,
        OneThirdOctave=3,
        OneSixthOctave=6,
        OneTwelfthOctave=12,
        OneTwentyForthOctave=24,
    }

    /// <summary>
    /// Passes a reference level array and a measured level array. The FFT, distortion, delay, input
    /// calibration and pre-recorded calibration contracts all reuse it.
    /// </summary>
    public delegate void FftMeasurementDelegate(double[] referenceLevels, double[] measuredLevels);

    /// <summary>
    /// Raises four spectrum events: NewMeasurement and NewOctaveMeasurement, each with a Raw
    /// counterpart. OctaveFrequencies, CrestFactor, FrequencyStep and SingleMeasurementTime are
    /// read-only.
    /// </summary>
    public interface IFftMeasurement : IHitRemBase
    {
        double FrequencyStep { get; }
        int AverageCount { get; set; }
        int SingleMeasurementTime { get; }
        bool Linearization { get; set; }
        double LinearizationLevel { get; set; }
        string WaveFileName { get; set; }

        double CrestFactor { get; }

        FftCorrectionMethod CorrectionMethod { get; set; }
        CorrectionCurve OutputCorrection { get; set; }

        IAuxiliarySignal AuxiliarySignal { get; }

        double[] OctaveFrequencies { get; }

        event FftMeasurementDelegate NewMeasurement;
        event FftMeasurementDelegate NewRawMeasurement;
        event FftMeasurementDelegate NewOctaveMeasurement;
        event FftMeasurementDelegate NewRawOctaveMeasurement;
    }

    public delegate void FftMultiInputsMeasurementDelegate(double[][] measuredLevels);

    /// <summary>
    /// Mirrors IFftMeasurement but adds a MeasuringTransducers list and reports jagged arrays
    /// without a reference array. It has no auxiliary signal or octave events.
    /// </summary>
    public interface IFftMultiInputsMeasurement : IHitRemBase
    {
        IList<InputTransducer> MeasuringTransducers { get; set; }
        double FrequencyStep { get; }
        int AverageCount { get; set; }
        int SingleMeasurementTime { get; }
        bool Linearization { get; set; }
        double LinearizationLevel { get; set; }
        string WaveFileName { get; set; }

        double CrestFactor { get; }

        FftCorrectionMethod CorrectionMethod { get; set; }
        CorrectionCurve OutputCorrection { get; set; }

        event FftMultiInputsMeasurementDelegate NewMeasurement;
        event FftMultiInputsMeasurementDelegate NewRawMeasurement;

    }

    #endregion

    #region Delay FFT measurement

    public enum DelayMeasureType
    {
        Raw,
        Period,
        Time
    }

    public delegate void DelayMeasurementDelegate(double[] delays);
    public delegate void DelayTimeMeasurementDelegate(double[] referenceSamples, double[] measuredSamples);

    /// <summary>
    /// MeasureType picks Raw, Period or Time. PerformExactAnalysis returns a double array directly,
    /// apart from the event stream.
    /// </summary>
    public interface IDelayMeasurement : IHitRemBase
    {
        DelayMeasureType MeasureType { get; set; }
        double FrequencyStep { get; }
        int AverageCount { get; set; }
        int SingleMeasurementTime { get; }
        string WaveFileName { get; set; }

        double[] PerformExactAnalysis();

        event FftMeasurementDelegate NewFftMeasurement;
        event DelayMeasurementDelegate NewMeasurement;
        event DelayTimeMeasurementDelegate NewRawTimeMeasurement;
        event DelayTimeMeasurementDelegate NewTimeMeasurement;
    }

    #endregion

    #region Rms measurement
    public interface IRmsMeasurement : IHitRemBase
    {
        event SimpleMeasurementDelegate NewMeasurement;
    }
    #endregion

    #region Hardware Settings
    /// <summary>
    /// IsSupportedSuiteVersion returns its verdict as a bool and hands back the detected version
    /// through the out parameter.
    /// </summary>
    public interface IHardwareSettings
    {
        IEnumerable<string> AvailableWaveFiles { get; }

        OutputTransducer LeftOutput { get; }
        OutputTransducer RightOutput { get; }

        bool IsSupportedSuiteVersion(out System.Version actualSuiteVersion);
    }
    #endregion


    #region Attack/Release time measurement

    public delegate void AttackReleaseMeasurementDelegate(int time, double referenceLevel, double measuredLevel);

    public interface IAttackReleaseMeasurement : IHitRemBase
    {
        double LowLevel { get; set; }
        double HighLevel { get; set; }
        int PreStimulusTime { get; set; }
        int MeasurementTime { get; set; }
        int Resolution { get; set; }

        event AttackReleaseMeasurementDelegate NewMeasurement;
    }
    #endregion
    

    #region Sweep measurement

    /// <summary>
    /// Uses the same octave-fraction numbers as FftCorrectionMethod but has no zero member, so
    /// default(SweepResolution) is 0 and names none of these.
    /// </summary>
    public enum SweepResolution
    {
        One3rdOctave=3,
        One6thOctave=6,
        One12thOctave=12,
        One24thOctave=24
    }

    /// <summary>
    /// StartFrequency and StopFrequency are ints, and NewMeasurement tags each level pair with its
    /// frequency.
    /// </summary>
    public interface ISweepMeasurement : IHitRemBase
    {
        SweepResolution Resolution { get; set; }
        int StartFrequency { get; set; }
        int StopFrequency { get; set; }

        event FrequencyMeasurementDelegate NewMeasurement;
    }
    #endregion


    #region Single frequency measurement

    public interface ISingleFrequencyMeasurement : IHitRemBase
    {
        event FrequencyMeasurementDelegate NewMeasurement;
    }
    #endregion


    #region Eq Input Noise measurement
    public delegate void EqInputNoiseMeasurementDelegate(double actualNoiseLevel, double lowestNoiseLevel);
    public delegate void EqInputNoiseSweptMeasurementDelegate(int frequency, double actualNoiseLevel, double lowestNoiseLevel);

    public enum EqInputNoiseType
    {
        SingleFrequency,
        TripleFrequency
    }

    public interface ITripleFrequencyMeasurement : IHitRemBase
    {
        event SimpleMeasurementDelegate NewMeasurement;

        int Frequency2 { get; set; }

        int Frequency3 { get; set; }
        

    }

    /// <summary>
    /// EqInputNoiseType chooses SingleFrequency or TripleFrequency. Separate events report the
    /// silent phase (actual and lowest noise) and the signal phase (a level pair), and SilentTime
    /// is an int.
    /// </summary>
    public interface IEqInputNoiseMeasurement : ITripleFrequencyMeasurement
    {
        event EqInputNoiseMeasurementDelegate NewSilentMeasurement;
        event SimpleMeasurementDelegate NewSignalMeasurement;
        int SilentTime { get; set; }
        EqInputNoiseType EqInputNoiseType { get; set; }
    }

    public interface IEqInputNoiseSweptMeasurement : ISweepMeasurement
    {
        event FrequencyMeasurementDelegate NewToneMeasurement;
        event EqInputNoiseSweptMeasurementDelegate NewSilentMeasurement;
        int SilentTime { get; set; }
    }

    #endregion
}
