/*
 * One test's data: its id and a count of measurements set through params.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public interface ITestData
    {
        int TestId { get; }
        int HardwareMeasurementsCount { get; }

        void SetHardwareMeasurements(params IMeasurement[] measurements);
    }
}
