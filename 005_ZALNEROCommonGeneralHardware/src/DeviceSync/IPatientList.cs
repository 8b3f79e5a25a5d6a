/*
 * Holds an indexed list of patients. It offers Load and Save, creation from a Guid and identity
 * fields, removal, swapping positions, session deletion and saving a given set of clients.
 * ListChanged is a settable flag.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System;
    using System.Collections.Generic;

    public interface IPatientList
    {
        void Load();
        void Save();

        IPatient NewPatient(
            Guid guid,
            string firstName,
            string lastName,
            string address,
            string zip,
            DateTime birthDate,
            string phone,
            string id);

        void RemovePatient(IPatient patient);
        void Swap(int patient1Index, int patient2Index);
        
        IPatient this[int index] { get; }
        
        bool ListChanged { get; set; }

        void DeleteSessions();

        void SaveClients(IEnumerable<IPatient> clients);
        
        IEnumerable<IPatient> Clients { get; }
    }
}
