/*
 * Reports probe and shoulder box on-states as two bools sent together in one event, a programmable
 * shoulder box kind, and the extension cable state.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    public interface IProbeShoulderBoxStatus
    {
        bool ProbeStatusOn { get; }
        bool ShoulderBoxStatusOn { get; }

        ShoulderBoxStatus ShoulderBoxStatus { get; }
        void ProgramShoulderBoxStatus(ShoulderBoxStatus status);
                
        ShortExtensionCableStatus ShortExtensionCableStatus { get; }

        event ProbeShoulderBoxStatusChangedDelegate ProbeShoulderBoxStatusChanged;
    }
}
