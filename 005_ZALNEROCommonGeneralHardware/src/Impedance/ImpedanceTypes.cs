/*
 * Declares five enums with no members and a delegate that takes one TitanF3Text value.
 */
namespace ZALNERO.Common.GeneralHardware.Impedance
{
    public enum StimulusType { }

    public enum TympPumpSpeed { }

    public enum TympGradientDisplay { }

    public enum TitanF2Text { }

    public enum TitanF3Text { }

    public delegate void TitanF3ButtonPushedDelegate(TitanF3Text textEnum);
}
