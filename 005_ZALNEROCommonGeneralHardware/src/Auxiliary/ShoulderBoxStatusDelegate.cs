/*
 * Callback signature that passes a single ShoulderBoxStatus value.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public delegate void ShoulderBoxStatusDelegate(ShoulderBoxStatus shoulderBoxStatus);
}
