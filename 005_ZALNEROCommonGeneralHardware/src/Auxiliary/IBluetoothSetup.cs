/*
 * Configures a Bluetooth link: baud rate and status are settable, commands go out as strings, and
 * replies come back through ReadBuffer.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IBluetoothSetup
    {
        void PerformAutoSetup();

        int BaudRate { get; set; }
        BluetoothStatus BluetoothStatus { get; set; }

        bool TestSetup();
        void SendCommand(string command);
        string ReadBuffer();
        void ClearPairing();
    }
}
