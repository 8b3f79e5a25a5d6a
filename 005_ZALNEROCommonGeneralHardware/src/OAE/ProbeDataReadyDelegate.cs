/*
 * Declares one delegate type that takes no arguments and returns nothing.
 */
namespace ZALNERO.Common.GeneralHardware.OAE
{
    public delegate void ProbeDataReadyDelegate();
}
