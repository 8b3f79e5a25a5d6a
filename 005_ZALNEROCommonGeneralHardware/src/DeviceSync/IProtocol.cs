/*
 * One module's protocol: its ModuleId, an XML setup element, and test setups added by int id.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System.Collections.Generic;
    using System.Xml;

    public interface IProtocol
    {
        ModuleId ModuleId { get; }
        XmlElement Setup { get; }

        ITestSetup AddTest(int id);
        IList<ITestSetup> TestSetups { get; }
    }
}
