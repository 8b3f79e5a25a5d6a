/*
 * Drives a heads-up display: style and visibility, frequency, SNR, per-channel levels, sound and
 * extended-range state, lower descriptors, and a speech score and word count.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using ZALNERO.Common.GeneralHardware.Audiometer;

    public interface IHud
    {
        HudStyle Style { get; set; }
        bool Shown { get; set; }

        int Frequency { get; set; }
        double SNR { get; set; }

        int LevelRight { get; set; }
        int LevelLeft { get; set; }
        
        int SpeechScore { get; set; }
        int SpeechWordCount { get; set; }

        bool HlsDampningCh1 { get; set; }
        bool HlsDampningCh2 { get; set; }

        /// <summary>
        /// Write-only, like the ExtendedRange and LowerDescriptor properties below, so callers
        /// cannot read these values back through this interface.
        /// </summary>
        PatientResponse PatientResponse { set; }

        bool SoundOnCh1 { get; set; }
        bool SoundOnCh2 { get; set; }

        bool ExtendedRangeCh1 { set; }
        bool ExtendedRangeCh2 { set; }

        string LowerDescriptorCh1 { set; }
        string LowerDescriptorCh2 { set; }
    }
}
