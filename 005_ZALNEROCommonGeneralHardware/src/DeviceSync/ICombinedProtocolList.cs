/*
 * Keeps an indexed list of named combined protocols: Load, Save, Contains by name, creation,
 * removal by index and swapping two positions.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System.Collections.Generic;

    public interface ICombinedProtocolList
    {
        int Count { get; }

        void Load();

        bool Contains(string name);

        ICombinedProtocol NewCombinedProtocol(string name);

        void RemoveCombinedProtocol(int index);

        void Swap(int combinedProtocol1Index, int combinedProtocol2Index);

        void Save();

        IEnumerable<ICombinedProtocol> Protocols { get; }
    }
}
