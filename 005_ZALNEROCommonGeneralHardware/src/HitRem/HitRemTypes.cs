/*
 * Declares two empty classes, Battery and CorrectionCurve, with no members.
 */
namespace ZALNERO.Common.GeneralHardware.HitRem
{
    public class Battery { }

    public class CorrectionCurve { }
}
