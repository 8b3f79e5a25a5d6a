/*
 * Sets or reads one on/off switch named by ArmstongSwitch.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface ISwitchControl
    {
        void SetSwitch(ArmstongSwitch switchValue, bool value);
        bool GetSwitch(ArmstongSwitch switchValue);
    }
}
