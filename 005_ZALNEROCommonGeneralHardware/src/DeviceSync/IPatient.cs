/*
 * Describes a patient record. It exposes identity and contact fields and data flags as getters,
 * combined sessions that can be removed in a batch, XML sessions, save state and LoadInfo.
 * Patients compare through both the generic and non-generic IComparable.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System;
    using System.Collections.Generic;
    using ZALNERO.Common.GeneralHardware.Attributes;

    public interface IPatient : IComparable<IPatient>, IComparable
    {
        Guid UniqueId
        {
            // Every scalar getter from UniqueId through HasIdentification carries this same
            // Remote(Constant) attribute; CombinedSessions, XmlSessions and ChangesSaved do not.
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string FirstName
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string LastName
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string Address
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string Zip
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        DateTime BirthDate
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string Telephone
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        string Id
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        bool HasData
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        bool HasIdentification
        {
            [Remote(RemoteAttributeState.Constant)]
            get;
        }

        /// <summary>
        /// An IList, unlike the IEnumerable XmlSessions; removing sessions has its own method that
        /// takes a batch.
        /// </summary>
        IList<ICombinedSession> CombinedSessions { get; }

        void RemoveCombinedSessions(IEnumerable<ICombinedSession> combinedSessions);

        IEnumerable<IXmlSession> XmlSessions { get; }

        bool ChangesSaved { get; }

        void LoadInfo();
    }
}
