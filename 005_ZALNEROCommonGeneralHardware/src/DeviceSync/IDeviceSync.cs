/*
 * Exposes the patient and combined protocol lists; NotifyDataTransferEvent is paired with
 * DataTransferEvent.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public interface IDeviceSync
    {
        IPatientList PatientList { get; }
        ICombinedProtocolList CombinedProtocolList { get; }
        event DataTransferDelegate DataTransferEvent;

        void NotifyDataTransferEvent();
    }
}
