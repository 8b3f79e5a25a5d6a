/*
 * Flags for the Remote attribute; Constant marks audiometer sub-object getters.
 */
using System;

namespace ZALNERO.Common.GeneralHardware.Attributes
{
    [Flags]
    public enum RemoteAttributeState{None=0, Constant=1};
}
