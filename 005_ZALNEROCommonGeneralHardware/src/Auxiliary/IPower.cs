/*
 * Reports the current PowerStatus and raises PowerStatusChanged with the new value.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IPower
    {
        event PowerStatusChangedDelegate PowerStatusChanged;
        PowerStatus PowerStatus { get; }
    }
}
