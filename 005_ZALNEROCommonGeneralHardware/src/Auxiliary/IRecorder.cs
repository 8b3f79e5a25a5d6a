/*
 * Records from an input, named from GetAvailebelInputs, into DataStream between Start and Stop;
 * VuMeterActivated and VuMeterDataReady cover level readings.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System.Collections.Generic;
    using System.IO;

    public interface IRecorder
    {
        IList<string> GetAvailebelInputs();
        string Input { get; set; }
        Stream DataStream { get; set; }
        int Level { get; set; }

        void Start();
        void Stop();

        bool VuMeterActivated { get; set; }

        event VuMeterDataDelegate VuMeterDataReady;
    }
}
