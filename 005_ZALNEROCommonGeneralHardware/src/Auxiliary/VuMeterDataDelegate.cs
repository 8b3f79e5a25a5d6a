/*
 * Callback signature delivering one meter reading as a double.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void VuMeterDataDelegate(double data);
}
