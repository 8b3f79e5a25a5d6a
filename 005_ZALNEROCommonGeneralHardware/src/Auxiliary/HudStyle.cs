/*
 * Display styles for IHud; Undefined is 0, which is the default value.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public enum HudStyle
    {
        Undefined,
        Tone,
        Speech,
        Auto,
        MHA,
        SISI,
        Weber,
        HLS,
        MLD,
        QuickSin
    }
}
