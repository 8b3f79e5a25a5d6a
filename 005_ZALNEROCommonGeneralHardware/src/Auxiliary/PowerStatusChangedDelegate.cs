/*
 * Callback signature that hands the new PowerStatus to its subscribers.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void PowerStatusChangedDelegate(PowerStatus powerStatus);
}
