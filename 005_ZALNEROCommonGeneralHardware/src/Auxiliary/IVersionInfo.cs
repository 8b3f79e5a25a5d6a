/*
 * Reports hardware and firmware versions, plus names of extra parts whose versions
 * ReadAdditionalVersion returns.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;
    using System.Collections.Generic;

    public interface IVersionInfo
    {
        Version HardwareVersion { get; }
        Version FirmwareVersion { get; }
        IEnumerable<string> AdditionalVersions { get; }

        Version ReadAdditionalVersion(string name);
    }
}
