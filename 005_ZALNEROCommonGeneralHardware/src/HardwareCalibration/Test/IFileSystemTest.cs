namespace ZALNERO.Common.GeneralHardware.HardwareCalibration.Test
{
    /// <summary>
    /// Each test returns false on failure rather than throwing an exception.
    /// </summary>
    public interface IFileSystemTest
    {
        /// <summary>
        /// Test the USBFlashdrive with a read & write test.
        /// </summary>
        /// <returns>True if the test succeded</returns>
        bool TestUsbFlashDrive();

        /// <summary>
        /// Test the internal mass storage.
        /// </summary>
        /// <returns>True if the test succeded</returns>
        bool TestInternalFlash();
    }
}
