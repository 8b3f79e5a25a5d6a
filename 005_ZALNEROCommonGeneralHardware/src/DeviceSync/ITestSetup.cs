/*
 * A test setup with an id that accepts hardware measurements as params.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public interface ITestSetup
    {
        int Id { get; }

        void SetHardwareMeasurements(params IMeasurement[] measurements);
    }
}
