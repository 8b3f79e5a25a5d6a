/*
 * Names three switches by ushort value, 0 to 2, for ISwitchControl.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum ArmstongSwitch : ushort
    {
        FreeFieldAmplifier = 0,
        VisualReinforcementAudiometry1 = 1,
        VisualReinforcementAudiometry2 = 2,
    }
}
