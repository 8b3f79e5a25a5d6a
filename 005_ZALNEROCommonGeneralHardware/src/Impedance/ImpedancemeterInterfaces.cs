/*
 * Impedance meter contracts: a probe status monitor with Start, Stop and IsRunning that raises
 * probe, probe data and shoulder-box events; a reader of maximal levels per OutputType;
 * measurement interfaces from tympanometry to swept probe tone, each extending IMeasurement with
 * its settings and result events; terminal button contracts; a device sync holding a session
 * XmlDocument; and the error and measurement codes. Reflex, decay and latency share
 * NewReflexMeasurementDelegate and ReflexStartDelegate, so one handler can serve all three.
 */
namespace ZALNERO.Common.GeneralHardware.Impedance
{
    using System.Collections.Generic;
    using System.Xml;

    #region Interface for the ProbestatusMonitor

    /// <summary>
    /// None is pinned at -1 so that Tone and Click keep the values 0 and 1.
    /// </summary>
    public enum ProbeStatusType
    {
        None = -1,
        Tone = 0,
        Click = 1,
    }

    /// <summary>
    /// Values are explicit and skip 1, so an incoming status of 1 casts to an unnamed value.
    /// </summary>
    public enum ProbeStatus
    {
        Open = 0,
        Blocking = 2,
        Leaking = 3,
        InEar = 4,
        EarWax = 5,
        NoProbe = 6,
        Noisy = 7,
        ProbeConnected = 8,// if the probe becomes disconnected via the TMFS, the device will send '8'n
        StimulusExceeded = 9,
        Testing = 10,//if the probe is currently testing the ear, the device will send '10'
        NotCalibrated = 11
    }

    public delegate void ProbeStatusDelegate(ProbeStatus probeStatus);

    /// <summary>
    /// Type selects Tone or Click. Start and Stop drive the monitor, IsRunning reports its state,
    /// and the connection flags and ShoulderBoxStatus are read-only.
    /// </summary>
    public interface IProbeStatusMonitor
    {
        ProbeStatusType Type { get; set; }
        bool IsRunning { get; }
        void Start();
        void Stop();

        bool ProbeConnected { get; }
        bool ShoulderBoxConnected { get; }

        Auxiliary.ShoulderBoxStatus ShoulderBoxStatus { get; }



        event ProbeStatusDelegate ProbeStatusEvent;

        event OAE.ProbeDataReadyDelegate ProbeDataReady;

        event Auxiliary.ShoulderBoxStatusDelegate ShoulderBoxStatusEvent;
    }

    #endregion

    #region Interface for the Maximals

    /// <summary>
    /// Passes the ShoulderBoxStatus along with the notice that new maximals exist. GetMaximal
    /// returns an int per StimulusType for one OutputType.
    /// </summary>
    public delegate void NewMaximalsAvailebelDelegate(Auxiliary.ShoulderBoxStatus shoulderBoxStatus);

    public interface IMaximalReader
    {
        Dictionary<StimulusType, int> GetMaximal(OutputType outputType);

        event NewMaximalsAvailebelDelegate NewMaximalsAvailebel;
    }

    #endregion



    #region Interface for the different measurements
    #region Tymp
    public enum TympType
    {
        Ascending,
        Descending,
        Both
    }

    /// <summary>
    /// Each NewMeasurement sample carries pressure, impedance and phase. TympResult passes the
    /// detected region, and the last two delegates carry a single pressure or volume.
    /// </summary>
    public delegate void NewTympMeasurementDelegate(double pressure, double impedance, double phase);
    public delegate void TympResultDelegate(Types.MiddleEar.TympRegions tympTypeDetected);
    public delegate void TympPressureDelegate(double pressure);
    public delegate void TympEarVolumeDelegate(double middleEarCavityVolume);

    /// <summary>
    /// Used by ITympMeasurement.AfterMeasurementPressureType to mark PressureAfterMeasurement as
    /// Absolute or Relative.
    /// </summary>
    public enum PressureValueType
    {
        Absolute,
        Relative
    }

    /// <summary>
    /// The normative box bounds differ in width. The X limits are short (-32768 to 32767) while the
    /// Y limits are byte (0 to 255), so Y values outside 0 to 255 cannot be stored.
    /// </summary>
    public interface ITympMeasurement : IMeasurement
    {
        TympType TympType { get; set; }
        double StimulusLevel { get; set; }
        int ProbeFrequency { get; set; }
        double StartPressure { get; set; }
        double StopPressure { get; set; }
        TympPumpSpeed PumpSpeed { get; set; }
        double Resolution { get; set; }
        TympGradientDisplay GradientDisplay { get; set; }
        bool AutoStart { get; set; }
        PressureValueType AfterMeasurementPressureType { get; set; }
        double PressureAfterMeasurement { get; set; }


        short NormativBoxXMax { get; set; }
        short NormativBoxXMin { get; set; }
        byte NormativBoxYMax { get; set; }
        byte NormativBoxYMin { get; set; }

        event NewTympMeasurementDelegate NewMeasurement;
        event TympResultDelegate TympResult;
        event TympPressureDelegate PressureMeasurement;
        event TympEarVolumeDelegate EarVolumeMeasurement;
    }

    /// <summary>
    /// Unlike ITympMeasurement, sets a MinPressure and MaxPressure window with a DesiredPressure
    /// and raises only NewMeasurement.
    /// </summary>
    public interface IManualTympMeasurement : IMeasurement
    {
        double StimulusLevel { get; set; }
        int ProbeFrequency { get; set; }
        double MinPressure{ get; set; }
        double MaxPressure { get; set; }
        double DesiredPressure { get; set; }
        TympPumpSpeed PumpSpeed { get; set; }
        double Resolution { get; set; }
        bool AutoStart { get; set; }
        event NewTympMeasurementDelegate NewMeasurement;
    }

    #endregion

    #region Reflex
    /// <summary>
    /// PureTone is 0 and the others are powers of two. These numbers equal the Impedance SignalType
    /// members of the same name; SignalType also adds Undefined at -1.
    /// </summary>
    public enum ReflexStimulusType
    {
        PureTone = 0,
        NarrowBand = 1,
        LowPass = 2,
        HighPass = 4,
        BroadBand = 8
    }

    public enum OutputType
    {
        Ipsi,
        Contra
    }

    public enum ReflexType
    {
        Fixed,
        Auto,
        Growth
    }

    /// <summary>
    /// Explicit numbers rise from VerySentitive (20) to Robust (80), so code casting to int reads
    /// these numbers, not 0 to 3.
    /// </summary>
    public enum AutoReflexSensitivity
    {
        VerySentitive = 20,
        Sentitive = 30 ,
        Normal = 50,
        Robust = 80
    }

    /// <summary>
    /// NewReflexMeasurementDelegate also feeds the NewReflexMeasurement events of IDecayMeasurement
    /// and ILatencyMeasurement. EndOfSubReflex reports whether a reflex was detected, together with
    /// the mean of area and the deviation.
    /// </summary>
    public delegate void NewReflexMeasurementDelegate(int time, double impedance, double stimulusLevel, double pressureLevel);
    public delegate void EndOfSubReflexDelegate(bool reflexDetected, double meanOfArea, double deviation);

    public delegate void ReflexStartDelegate(double level, double pressure);
    public delegate void ReflexPressureLevelDelegate(double pressureLevel);

    /// <summary>
    /// ReflexType chooses fixed, auto or growth runs. StartLevel, LevelIncrement and MaxLevel are
    /// doubles, OnTime and OffTime are ints, and Sensitivity takes an AutoReflexSensitivity.
    /// </summary>
    public interface IReflexMeasurement : IMeasurement
    {
        ReflexType ReflexType { get; set; }
        bool SetPressureBeforeMeasuring { get; set; }
        double TestPressure { get; set; }
        int TympFrequency { get; set; }
        double TympLevel { get; set; }
        ReflexStimulusType StimulusType { get; set; }
        int StimulusFrequency { get; set; }
        OutputType OutputType { get; set; }
        double LevelIncrement { get; set; }
        double StartLevel { get; set; }
        double MaxLevel { get; set; }
        bool AutoStart { get; set; }
        bool AutoStop { get; set; }
        AutoReflexSensitivity Sensitivity { get; set; }
        int OnTime { get; set; }
        int OffTime { get; set; }
        bool DriftCompensation { get; set; }
        bool PressureCompensation { get; set; }
        bool AutomaticGainControl { get; set; }
        bool UseIntegrationInReflexdetection { get; set; }
        bool PumpActiveBetweenreflexes { get; set; }
        int SmoothingIndex { get; set; }
        double MaxScale { get; set; }
        bool DisplayPositive { get; set; }
        bool ShowReflexValue { get; set; }
        bool ReduceNumberOfGraphsPrinted { get; set; }

        event NewReflexMeasurementDelegate NewMeasurement;
        event EndOfSubReflexDelegate EndOfSubReflex;
        event ReflexStartDelegate ReflexStart;
        event ReflexPressureLevelDelegate ReflexPressureLevel;
    }
    #endregion
    
    #region Decay
    public delegate void NewDecayMeasurementDelegate(double decay);

    /// <summary>
    /// Matches ILatencyMeasurement member for member, except that NewMeasurement passes a decay
    /// instead of a latency.
    /// </summary>
    public interface IDecayMeasurement : IMeasurement
    {
        bool SetPressureBeforeMeasuring { get; set; }
        double TestPressure { get; set; }
        int TympFrequency { get; set; }
        ReflexStimulusType StimulusType { get; set; }
        int StimulusFrequency { get; set; }
        bool PressureCompensation { get; set; }
        OutputType OutputType { get; set; }
        bool AutomaticLevelSearch { get; set; }
        double StartSearchLevel { get; set; }
        double MaxSearchLevel { get; set; }
        double SearchWarningLevel { get; set; }
        double Level { get; set; }
        bool AutoStart { get; set; }
        int Duration { get; set; }
        double MaxScale { get; set; }
        bool DisplayPositive { get; set; }
        bool AutomaticGainControl { get; set; }

        event NewReflexMeasurementDelegate NewReflexMeasurement;
        event NewDecayMeasurementDelegate NewMeasurement;
        event ReflexStartDelegate ReflexStart;
    }

    #endregion
    
    #region Latency
    public delegate void NewLatencyMeasurementDelegate(double latency);

    public interface ILatencyMeasurement : IMeasurement
    {
        bool SetPressureBeforeMeasuring { get; set; }
        double TestPressure { get; set; }
        int TympFrequency { get; set; }
        ReflexStimulusType StimulusType { get; set; }
        int StimulusFrequency { get; set; }
        bool PressureCompensation { get; set; }
        OutputType OutputType { get; set; }
        bool AutomaticLevelSearch { get; set; }
        double StartSearchLevel { get; set; }
        double MaxSearchLevel { get; set; }
        double SearchWarningLevel { get; set; }
        double Level { get; set; }
        bool AutoStart { get; set; }
        int Duration { get; set; }
        double MaxScale { get; set; }
        bool DisplayPositive { get; set; }
        bool AutomaticGainControl { get; set; }

        event NewReflexMeasurementDelegate NewReflexMeasurement;
        event NewLatencyMeasurementDelegate NewMeasurement;
        event ReflexStartDelegate ReflexStart;
    }
    #endregion

    #region Eustatic tube measurement 
    /// <summary>
    /// All three delegates share the signature (int time, double pressure) and back the
    /// NewMeasurement, EustaticTubeOpen and EustaticTubeClosed events of IEtfPerforatedMeasurement.
    /// </summary>
    public delegate void EustaticTubeOpenDelegate(int time, double pressure);
    public delegate void EustaticTubeClosedDelegate(int time, double pressure);
    public delegate void NewEtfPerforatedMeasurementDelegate(int time, double pressure);

    public interface IEtfPerforatedMeasurement : IMeasurement
    {
        double StartPressure { get; set; }
        int Duration { get; set; }
        bool AutoStart { get; set; }

        event NewEtfPerforatedMeasurementDelegate NewMeasurement;
        event EustaticTubeOpenDelegate EustaticTubeOpen;
        event EustaticTubeClosedDelegate EustaticTubeClosed;
    }
    #endregion

    #region ETF - patulous measurement
    /// <summary>
    /// Samples carry a time and a compliance, while the start delegate takes no arguments.
    /// </summary>
    public delegate void NewEtfPatulousMeasurementDelegate(int time, double compliance);
    public delegate void EtfPatulousMeasurementStartDelegate();

    public interface IEtfPatulousMeasurement : IMeasurement
    {
        int Duration { get; set; }
        bool AutoStart { get; set; }

        event NewEtfPatulousMeasurementDelegate NewMeasurement;
        event EtfPatulousMeasurementStartDelegate EtfPatulousMeasurementStart;
    }
    #endregion

    #region Swept Probe Tone measurement

    /// <summary>
    /// Each sample carries frequency, impedance and phase, and the result carries one int
    /// crossOverFrequency.
    /// </summary>
    public delegate void NewSweptProbeToneMeasurementDelegate(int frequency, double impedance, double phase);
    public delegate void SweptProbeToneResultDelegate(int crossOverFrequency);

    /// <summary>
    /// Stored in ISweptProbeToneMeasurement.SweepType, beside separate LinearResolution and
    /// OctaveResolution settings.
    /// </summary>
    public enum SweepType
    {
        Linear,
        Octave
    }

    public interface ISweptProbeToneMeasurement : IMeasurement
    {
        double Pressure { get; set; }
        int StartFrequency { get; set; }
        int StopFrequency { get; set; }
        int MeasuringTime { get; set; }
        SweepType SweepType { get; set; }
        int LinearResolution { get; set; }
        int OctaveResolution { get; set; }

        event NewSweptProbeToneMeasurementDelegate NewMeasurement;
        event SweptProbeToneResultDelegate SweptProbeToneResult;
    }

    #endregion
    #region Terminal

    #region EventPushedbutton
    /// <summary>
    /// The button delegates pass the new ear side or the F1 or F2 text enum; the shoulder box
    /// delegate passes nothing.
    /// </summary>
    public delegate void TitanButtonEarSidePushedDelegate(Ear earSide);
    public delegate void TitanF2ButtonPushedDelegate(TitanF2Text textEnum);
    public delegate void TitanF1ButtonPushedDelegate(TitanF1Text textEnum);
    public delegate void ShoulderBoxButtonPushedDeletage();

    #endregion

    public interface IShoulderBoxButton
    {
        event ShoulderBoxButtonPushedDeletage ShoulderBoxButtonPushed;
    }

    /// <summary>
    /// Implicit values run from 0 (F1_Blank) to 8 (F1_Ok), and the set-only ITitanButtons.F1Text
    /// takes one of them.
    /// </summary>
    public enum TitanF1Text
    {
        F1_Blank,
        F1_Protocol,
        F1_Back,
        F1_Print,
        F1_Save,
        F1_Cancel,
        F1_Stop,
        F1_Yes,
        F1_Ok
    }

    #endregion
         
        

    /// <summary>
    /// Does not extend IMeasurement; it exposes only an IImpDeviceSync.
    /// </summary>
    public interface IImpLegacyMeasurement 
	{
		#region attributes
        IImpDeviceSync DeviceSync { get; }
		#endregion
	}

    public delegate void OnGettingRawData(int bytes);
    /// <summary>
    /// A settable SessionDocument sits beside a parameterless Synchronize, and onGettingRawData
    /// passes an int byte count.
    /// </summary>
    public interface IImpDeviceSync
    {
        event OnGettingRawData onGettingRawData;

        XmlDocument SessionDocument { get; set; }

        void Synchronize();
    }

    #region Titan Interface
    /// <summary>
    /// The text properties are set-only, so callers can push labels but cannot read them back.
    /// </summary>
    public interface ITitanButtons
    {
        event TitanButtonEarSidePushedDelegate TitanButtonEarChanged;
        event TitanF2ButtonPushedDelegate TitanF2ButtonPushed;
        event TitanF3ButtonPushedDelegate TitanF3ButtonPushed;
        event TitanF1ButtonPushedDelegate TitanF1ButtonPushed;
        TitanF2Text F2Text { set; }
        TitanF3Text F3Text { set; }
        TitanF1Text F1Text { set;}

    }

    #endregion

    /// <summary>
    /// NoError is 0 and UndefinedError is -1. The numbers differ from the HitRem ErrorCode, where 1
    /// means ReferenceMicrophoneRemoved, so a cast between the two changes the meaning.
    /// </summary>
    public enum ErrorCode
	{
        NoError = 0,
        UndefinedError = -1,
        ReflexLevelNotFound = 1,
        LevelTooHigh = 2,
        ShoulderBoxNotConected = 3,
        ProbeNotConnected = 4,
        ProbeRemovedFromEarUnderTest = 5,
        PressureCalibrationLevelOutOfRange = 6,
        ProbeNotCalibrated = 7,
        ProbeNotWbtCalibrated = 8
    }

    /// <summary>
    /// Normal measurements run from 0x20001 to 0x2000A, with ManualTympanometry apart at 0x21000.
    /// Calibration and test codes are 0x40000000 plus 0x20001 to 0x20006.
    /// </summary>
    public enum MeasurementType
	{
        // Normal measurements
        Tympanometry = 0x20001,
        Reflex = 0x20002,
        Decay = 0x20003,
        Latency = 0x20004,
        EtfPerforated = 0x20005,
        EtfPatulous = 0x20006,
        SweptProbeTone = 0x20007,
        WideBandAbsorbance = 0x20008,
        WideBandeTympanometry = 0x20009,
        WideBandReflex = 0x2000A,
        ManualTympanometry = 0x21000,
        
        
        // Calibration
        TransducerCalibration = 0x40020001,
        ProbeSpeakerCalibration = 0x40020002,
        PressureCalibration = 0x40020003,
        VolumeCalibration = 0x40020004, 
        PressureTest = 0x40020005,
        VolumeTest = 0x40020006,

	}
    #endregion
}
