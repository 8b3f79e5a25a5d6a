namespace ZALNERO.Common.GeneralHardware
{
    /// <summary>
    /// Types that the contracts name but do not define; only the type itself is used, so they hold
    /// no members beyond what their users need.
    /// </summary>
    public delegate void EndMeasurementDelegate();

    public delegate void ConnectionLostDelegate();

    public delegate void ExternalDataSaveDelegate();

    public enum HWEarSide { }

    public enum HWConductionTypes { }

    public enum HWInputTypes { }

    public enum ConnectionType { }

    public enum Ear { }

    public enum ErrorCodeSave { }

    public enum CalibrationLoadFailed { }

    public class CalibrationInfo { }

    public class LevelInfo { }
}
