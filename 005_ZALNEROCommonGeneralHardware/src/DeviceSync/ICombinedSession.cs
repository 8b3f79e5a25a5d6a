/*
 * One stored run of a combined protocol: name, creation date and side, readable sessions, and
 * ProcessData, which takes a device and a side.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System.Collections.Generic;

    public interface ICombinedSession
    {
        string ProtocolName { get; }
        System.DateTime CreateDate { get; }
        IEnumerable<ISession> ReadSessions();

        Side Side {get;}

        void ProcessData(IDeviceSync device, Side side);
    }
}
