/*
 * Special serial values, backed by long like serials, plus a parameterless delegate.
 */
#region


#endregion

namespace ZALNERO.Common.GeneralHardware
{
    public enum SerialIds : long
    {
        AnyHardware = 0,
        AnyWiredHardware = -1
    }

    public delegate void SimpleDelegate();
}
