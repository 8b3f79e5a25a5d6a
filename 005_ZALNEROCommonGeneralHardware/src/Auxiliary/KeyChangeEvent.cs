/*
 * Callback signature passing the Key that went down or up.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void KeyChangeEvent(Key key);
}
