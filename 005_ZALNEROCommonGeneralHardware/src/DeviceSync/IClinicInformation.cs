/*
 * Holds clinic contact fields as settable strings; Read and Write each return a bool.
 */
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public interface IClinicInformation
    {
        string Name { get; set; }
        string Address { get; set; }
        string Postcode { get; set; }
        string County { get; set; }
        string Fax { get; set; }
        string Phone { get; set; }
        string No { get; set; }
        string City { get; set; }
        string Country { get; set; }
        string Web { get; set; }
        string Email { get; set; }

        bool Read ();

        bool Write ();
    }
}
