/*
 * Sends a print logo or symbol images as streams, and pairs each transfer with its own capability
 * flag.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System.IO;

    public interface IImageFilesTransfer
    {
        bool CanTransferPrintLogo { get; }
        void TransferPrintLogo(Stream imageStream);

        bool CanTransferSymbols { get; }
        void TransferSymbols(Stream symbolStream);
    }
}
