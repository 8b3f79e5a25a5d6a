/*
 * Read-only view of a session stored as XML: protocol name, date, side and result, plus test names
 * and test data as two string arrays.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System;
    using ZALNERO.Common.GeneralHardware.Attributes;

    public interface IXmlSession
    {
        string ProtocolName
        {
            // The four scalar getters carry Remote(Constant); the two arrays do not.
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        DateTime CreateDate
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        Side Side
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string Result
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string[] TestNames { get; }

        string[] TestData { get; }
    }
}
