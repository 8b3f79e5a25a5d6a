/*
 * Defines queries over audiometric calibration standards. The tone and speech standards are
 * exposed as string names, each with a settable current choice, next to a settable level mode for
 * calibration. The lookup methods return calibration entries, maximum levels, frequency lists,
 * bounds and default levels. They are keyed by signal type, transducer type, frequency and filter,
 * plus a free-field mode and an integer angle where free-field output is involved.
 */
namespace ZALNERO.Common.GeneralHardware.Audiometer.Calibration
{
    using System.Collections.Generic;

    public interface IAudiometerStandard
    {
        IEnumerable<string> ToneStandards { get; }
        string CurrentToneStandard { get; set; }

        IEnumerable<string> SpeechStandards { get; }
        string CurrentSpeechStandard { get; set; }

        LevelMode CalibrationMethod { get; set; }

        ExtendedRangeMode GetExtendedRangeMode(TransducerType transducer);

        /// <summary>
        /// Takes only the transducer and free-field keys, with no signal, frequency or filter, and
        /// returns a list of CalibrationInfo rather than one entry.
        /// </summary>
        IList<CalibrationInfo> GetCalibrationInfo(
            TransducerType transducerType,
            FreeFieldMode freeFieldMode,
            int freeFieldAngle);

        IEnumerable<CalibrationInfo> GetAllCalibrationInfos(
            SignalType signalType,
            TransducerType transducerType,
            int frequency,
            FilterType filterType);
        
        /// <summary>
        /// Combines the four keys of GetAllCalibrationInfos with free-field mode and angle and
        /// returns a single CalibrationInfo instead of a sequence.
        /// </summary>
        CalibrationInfo GetAudiometerStandardValue(
            SignalType signalType,
            TransducerType transducerType,
            int frequency,
            FilterType filterType,
            FreeFieldMode freeFieldMode,
            int freeFieldAngle);

        IEnumerable<LevelInfo> GetMaxLevels(
            SignalType signalType,
            TransducerType transducerType,
            IEnumerable<int> frequencies,
            FilterType standardFilter,
            LevelMode levelMode,
            FreeFieldMode freeFieldMode,
            int freeFieldAngle);

        IList<int> GetFrequencies(
            TransducerType transducerType,
            OutputTransducer output,
            SignalType signalType,
            FilterType standardFilter);

        /// <summary>
        /// One method serves both bounds: returnMaxLevel picks which of the two values comes back
        /// as a double.
        /// </summary>
        double GetMinMaxCalibrationValue(
            SignalType signalType,
            TransducerType transducerType,
            int frequency,
            FilterType filterType,
            LevelMode levelMode,
            bool returnMaxLevel);

        int GetSpeechReservedRange(TransducerType transducerType);

        double GetDefaultCalibrationLevel(
            SignalType signalType,
            TransducerType transducerType,
            FilterType standardFilter,
            LevelMode levelMode);
    }
}
