#region

using System;
using System.Xml;

#endregion

namespace ZALNERO.Common.GeneralHardware
{
    /// <summary>
    /// All is 0x7FFFFFFF, every non-sign bit, including bits no member names (0x08 to 0x80).
    /// Options combine by OR, e.g. Hardware | AudBone = 0x801.
    /// </summary>
    [Flags]
    public enum ImportExportOption
    {
        All = 0x7FFFFFFF,
        None = 0,
        Hardware = 0x00000001,
        HIT = 0x00000002,
        REM = 0x00000004,
        AudHeadset1 = 0x00000100,
        AudHeadset2 = 0x00000200,
        AudHeadset3 = 0x00000400,
        AudBone = 0x00000800,
        AudInsertMasking = 0x00001000,
        AudFreeFieldCalibration = 0x00002000,
        AudFreeFieldCustomMax = 0x00004000,
        AudAuxSpeakers = 0x00008000,
        AudHeadset4 = 0x00010000,
        AudBone2 = 0x00020000
    }

    /// <summary>
    /// Defines the members of the manager that holds the calibration data.
    /// </summary>
    public interface ICalibrationManager
    {
        void SetCalibrationMode(bool calibrationModeOn);
        void Import(XmlElement root, ImportExportOption values);
        /// <summary>
        /// This Export returns a new document; the overload below writes into an existing target
        /// element.
        /// </summary>
        XmlDocument Export(ImportExportOption values);
        void Export(XmlElement target, ImportExportOption options);
        void Reload();
        void Save();
        ErrorCodeSave ErrorCodeSave { get; set; }
        CalibrationLoadFailed CalibrationLoadFailed { get; set; }

        event ExternalDataSaveDelegate ExternalDataSave;
    }

    /// <summary>
    /// Defines that members of a node that can contain calibration data.
    /// </summary>
    public interface ICalibrationNode
    {
        /// <summary>The XPath of the node.</summary>
        string XPath { get; set; }

        /// <summary>Import/Export options of the node.</summary>
        ImportExportOption Options { get; }

        /// <summary>Imports root content of the node.</summary>
        /// <param name="root">Element representing the data.</param>
        /// <param name="values">Options.</param>
        void Import(XmlElement root, ImportExportOption values);

        /// <summary>Loads content of the node.</summary>
        /// <param name="root">Element representing the data.</param>
        void Load(XmlElement root);

        /// <summary>Saves the content of the node.</summary>
        /// <param name="root">Element representing the data.</param>
        void Save(XmlElement root);
    }
}
