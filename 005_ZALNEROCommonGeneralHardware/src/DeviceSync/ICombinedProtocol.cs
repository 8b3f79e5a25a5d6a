/*
 * A named combined protocol holding per-module protocols; AddProtocol creates one for a ModuleId.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System.Collections.Generic;

    public interface ICombinedProtocol
    {
        string Name { get; set; }
		bool ChangesSaved { get; }

        IProtocol AddProtocol(ModuleId moduleId);
        
        IList<IProtocol> Protocols { get; }

        void Delete();
    }
}
