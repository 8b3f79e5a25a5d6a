using System;

namespace ZALNERO.Common.GeneralHardware.Attributes
{
    /// <summary>
    /// Marks a contract member with how it is handled over the remote link.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class RemoteAttribute : Attribute
    {
        public RemoteAttribute(RemoteAttributeState state)
        {
            State = state;
        }

        public RemoteAttributeState State { get; }
    }
}
