/*
 * Common contract for every measurement: an id, its interface type, feature queries, start and
 * stop with a running flag, and an end event.
 */
using System;

namespace ZALNERO.Common.GeneralHardware
{
    public interface IMeasurement
    {
        int MeasurementId { get; }
        Type GetInterfaceType { get; }
        bool GetFeatureSupported(string name);
        bool Running { get;}
        void Start();
        void Stop();

        event EndMeasurementDelegate EndMeasurement;
    }
}
