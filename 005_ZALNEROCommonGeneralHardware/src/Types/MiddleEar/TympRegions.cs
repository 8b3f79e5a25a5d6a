/*
 * Declares the TympRegions enum, which has no named members.
 */
namespace ZALNERO.Common.GeneralHardware.Types.MiddleEar
{
    public enum TympRegions { }
}
