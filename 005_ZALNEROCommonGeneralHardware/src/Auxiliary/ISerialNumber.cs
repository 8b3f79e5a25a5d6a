/*
 * Reads and writes serial numbers per UnitType, lists units, and generates new serial strings.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System.Collections.Generic;

    public interface ISerialNumber
    {
        string GetSerialNumber(UnitType unit);

        void SetSerialNumber(UnitType unit, string serialNumber);

        IEnumerable<UnitType> GetUnitList();

        string GenerateSerialNumber();
    }
}
