/*
 * Controls LEDs as indexed groups and as single diodes, with a shared intensity, a flash rate and
 * a list of supported color ids.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;
    using System.Collections.Generic;

    public interface ILedControl
    {
        int GroupCount { get; }
        ILedGroup this [int index] { get; }
        int SingleDiodeCount { get; }
        /// <summary>
        /// The bool overload is obsolete; the LedState overload also takes LedFlash besides on and
        /// off.
        /// </summary>
        [Obsolete("Use the function SetSingleDiode(int index, LedState value)")]
        void SetSingleDiode(int index, bool value);
        void SetSingleDiode(int index, LedState value);
        void SetSingleColoredDiode(int index, LedState value, int color);
        short Intensity { get; set; }
        short FlashRate { get; set; }
        IEnumerable<int> SupportedColors { get; }
    }

    /// <summary>
    /// A group of DiodeCount diodes, all set at once through a write-only int BitPattern.
    /// </summary>
    public interface ILedGroup
    {
        int DiodeCount { get; }
        int BitPattern { set; }
    }
}
