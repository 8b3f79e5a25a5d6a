using System.Drawing;
using ZALNERO.Common.GeneralHardware.Audiometer.Calibration;
using System.Globalization;


namespace ZALNERO.Common.GeneralHardware.ABRIS
{
    /// <summary>
    /// Numbers do not follow declaration order: TxtTMessage is 0, so default(ABRISMessageType)
    /// reads as a text message, while NoConnection is -1.
    /// </summary>
    public enum ABRISMessageType
    {
        NoConnection = -1,
        Connected = 1,
        TxtTMessage = 0,
        ElectrodeFallOff_On = 2,
        ProbeCheck = 3
    }

    public enum ABRISProbeStatus
    {
        UNKNOWN = 0,
        LEFT = 1,
        RIGHT = 2,
        OK = 3,
        LEAKING = 4,
        BLOCKED = 5,
        EAR_WAX = 6,
        /// <summary>
        /// FAIL jumps to 10; 7 to 9 have no name.
        /// </summary>
        FAIL = 10
    }

    public enum TestResult
    {
        NOT_USED = 0,
        PASS = 1,
        REFER = 2,
        UNFINISHED = 3,
        INCOMPLETE = 4
    }

    /// <summary>
    /// A new struct has both fields at 0, which is NOT_USED.
    /// </summary>
    public struct ABRISTestResult
    {
        public TestResult Hi_or_both;
        public TestResult Lo;
    }

    public struct ReadyData
    {
        public bool isLow;
        public double time;
        public double value;
        public int residual;
        public int globalTestTime;
        public ABRISTestResult results;
        public int side;
    }

    public enum DischargeStatus
    {
        NONE = 0,
        ABOVE_LIMIT = 1,
        DISCHARGING = 2,
        DISCHARGED = 3
    }

    public enum ErrorCode
    {
        NoError = 0,
        UndefinedError = -1,
        LevelTooHigh = 2,
        ShoulderBoxNotConected = 3,
        ProbeNotConnected = 4,
        ProbeRemovedFromEarUnderTest = 5
    }

    public enum ImageType
    {
        Undefined = 0,
        Mastoid = 1,
        Nape = 2
    }

    public enum NoiseState
    {
        OK = 0,
        TOO_LOW_RMS = 1,
        TOO_HIGHT_RMS = 2,
        PEAK_EXCEEDED = 3,
        WAITING_FOR_DISCHARGE = 4,
        REGULAR_REJECTION = 5,
        PAUSED = 6
    }

    /// <summary>
    /// Distinct from Audiometer.OutputTransducer: Headset1Left is 16 here and 1 there, so convert
    /// between them by name, never by cast. The headset values are single bits, 16 and 32.
    /// </summary>
    public enum OutputTransducer
    {
        Off = 0,
        ProbeCh2 = 2,
        Headset1Left = 16,
        Headset1Right = 32
    }

    /// <summary>
    /// CeClick is 9, out of sequence; 1 and 8 are unnamed, and 0 is Undefined.
    /// </summary>
    public enum SignalType
    {
        Undefined = 0,
        CeClick = 9,
        CeWidebandChirp = 2,
        CeHighLowChirp = 3,
        CeOctaveChirp = 4,
        CeHighChirp = 5,
        CeLowChirp = 6,
        PureToneReference = 7
    }

    /// <summary>
    /// Only TDH39 = 1 shares both name and number with TransducerType; the other values differ, so
    /// casting between the two does not convert.
    /// </summary>
    public enum TransducerChoiceEnum
    {
        UNKNOWN = 0,
        TDH39 = 1,
        EARTONE3A = 2,
        IOW = 3,
        EARMUFFIN = 5
    }

    /// <summary>
    /// Unknown is -1, so default(TransducerType), which is 0, matches no member.
    /// </summary>
    public enum TransducerType
    {
        Unknown = -1,
        TDH39 = 1,
        EARABR = 2,
        B71 = 3,
        BERAPhone = 14,
        IowProbe = 50,
        EarCupDorrivex = 51,
        CIR55 = 52,
        DD45 = 100
    }

	public delegate void OnMessageDelegate(ABRISMessageType messType, string message);
    public delegate void OnErrorDelegate(string error);
    public delegate void OnDataReadyDelegate(ReadyData data);
    public delegate void OnRawDataDelegate(int side, double[] raw, int peak, NoiseState winthinlimit);
    public delegate void OnEndTestDelegate(ABRISTestResult result, int side);
    public delegate void OnSyncStart(TransducerType tnsd, int ear, int stimType, int intensity1, int intensity2, int rejectionLevel, int resNoiseLimit, int time, bool showCurve, bool showEEGCurve);
    public delegate void OnElectrodeCheckDelegate(int val1, int val2, int val3, int val4, int state1, int state2, int state3, int state4);
    public delegate void OnProbeCheckDelegate(ABRISProbeStatus status, string err);

    public delegate void OnTransducerChangeEventDelegate(
        TransducerType trLeft, 
        TransducerType trRight, 
        string errStr,
        System.Collections.Generic.List<TransducerChoiceEnum> trChoices, int earside);

    public delegate void OnTransducerChangeSetDelegate(TransducerType trLeft, TransducerType trRight);



    public interface IABRISMeasurement : IMeasurement
    {
        event OnMessageDelegate onMessage;
        /// <summary>A delegate, which is called when datamessage is recived.</summary>
        event OnDataReadyDelegate onDataReady;
        /// <summary>A delegate, which is called when raw data message is recived.</summary>
        /// <param name="side">The nr of the data side. Left = 1, Right = 2</param>
        /// <param name="raw">The raw data</param>
        /// <param name="peak">Under 10 <sub>-6</sub> sec recived data time interval, number of samples that </param>
        event OnRawDataDelegate onRawData;
        /// <summary>A delegate, which is called when Auditory Brainstem Response </summary>
        /// <remarks>>Test is done and endmessage is recived.</remarks>
        /// <param name="side">int with value 1 = left, 2 = right , 3 = both</param>
        event OnEndTestDelegate onEndTest;
        /// <summary>A delegate, which is called when electrode check message is recived.</summary>
        event OnElectrodeCheckDelegate onElectrodeCheck;
        event OnProbeCheckDelegate onProbeCheck;
        event OnTransducerChangeEventDelegate onTransducerChangeEvent;
        event OnTransducerChangeSetDelegate onTransducerChangeSet;
        event OnErrorDelegate onError;

        /// <summary>
        /// A delegate, that is sent to the front end with a request to open an external window for analyzing the 
        /// progress of a running test.
        /// </summary>
        event OnSyncStart onSyncStart;
        /// <summary>
        /// Type of the signal that is to be sendt. 
        /// </summary>
        SignalType Stimulitype { get; set; }
        /// <summary>
        /// Tone intensity of ch1 (left)
        /// </summary>
        int Intensity1 { get; set; }
        /// <summary>
        /// Tone nensity of ch2 (right)
        /// </summary>
        int Intensity2 { get; set; }
        /// <summary>
        /// Level of defining when unacceptable background ????? <para \> should be less than <xmp>Intenstiy1</xmp> and <xmp>Intensity2</xmp>. 
        /// </summary>
        double RejectionLevel { get; set; }
        bool TestSimultaniously { get; set; }
        bool AutoStart { get; set; }
        int TimeOutSec { get; set; }
        int ResidualNoiseLimit { get; set; }
        int Earside { get; set; }
        bool UseAGC { get; set; }

        /// <summary>
        /// ref, not out, so the caller must assign all six variables before the call.
        /// </summary>
        void GetElectrodeSettings(ref int elec1, ref int elec2, ref int elec3, ref int elec4, ref int elec5, ref int elec6);

        TransducerType TransducerRight { get; set; }
        TransducerType TransducerLeft { get; set; }
        Image Image { get; set; }
        ImageType ImageType { get; set; }

        int RawDataSize { get; }
        bool ReadyToClose { get; }

        bool ReadTransducers(bool forceChoise);
        void SetTransducers(TransducerType left, TransducerType right);
        /// <summary>
        /// Same ref rule: all three variables must be assigned first.
        /// </summary>
        void GetTransducers(ref TransducerType probe, ref TransducerType headset, ref TransducerType contra);
        void UpdateTransducerEvent();

        bool AllowRejectionLevelChange { get; set; }
        bool UseWeighting { get; set; }

        bool ShowOutputAsCurve { get; set; }
        bool ShowNoiseAsCurve { get; set; }
        CultureInfo CultureInfo { get; set; }

        void UpdateRejectionLevel();

        bool IsRunning { get; }
        void StartRawData();
        void StopRawData();

        void StartMeasurement();
        void StopMeasurement(bool isManualStop);

        /// <summary>
        /// Write-only; the pause state cannot be read back through this interface.
        /// </summary>
        bool Pause { set; }
        void DoneUpdatingSettings();
        bool TestIsDone { get; }
        short Hardwareversion(string module);

        void ConnectionLost();

        void SetProtocolSettings(int curve, int elec1, int elec2, int elec3, int elec4, int elec5, int elec6, Image img);
    }
}

namespace ZALNERO.Common.GeneralHardware.Abris
{
    /// <summary>
    /// Namespaces are case-sensitive, so Abris here and ABRIS above are two namespaces with
    /// separate types. Abris equals MeasurementGroup.ABR (0x50000), and TransducerCalibration is
    /// Calibration | ABR | 1.
    /// </summary>
    public enum MeasurementType
    {
        Abris = 0x00050000,
        TransducerCalibration = 0x40050001,
        /// <summary>
        /// Implicitly 0x40050002, still inside the calibration group.
        /// </summary>
        ImpedanceCheck
    }
}
