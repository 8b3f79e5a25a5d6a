/*
 * Lets a caller ask a device for a specifications object of whatever type T it requests.
 */
#region


#endregion

namespace ZALNERO.Common.GeneralHardware
{
    public interface IDeviceSpecs
    {
        T GetSpecifications<T>();
    }

}
