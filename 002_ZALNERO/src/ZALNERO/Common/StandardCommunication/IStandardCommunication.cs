/*
 * The link to the device: commands with their parameter block, optionally with data going out or
 * coming back, and receivers for the commands the other side sends.
 */
using System.IO;

namespace ZALNERO.Common.StandardCommunication
{
  /// <summary>
  /// A receiver that answers: what it leaves in parameters goes back to the sender.
  /// </summary>
  public delegate void CommandReceiver(ushort command, ref Parameters parameters, Stream data, int dataLength);

  /// <summary>
  /// A receiver that only takes the command.
  /// </summary>
  public delegate void EventReceiver(ushort command, Parameters parameters, Stream data, int dataLength);

  /// <summary>
  /// Gets the commands that have no receiver; it returns whether it handled the command.
  /// </summary>
  public delegate bool UnknownEventReceiver(ushort command, ref Parameters parameters, Stream data, int dataLength);

  public delegate void SurpriseRemovedDelegate();

  public interface IStandardCommunication
  {
    /// <summary>
    /// Sends the command; the reply parameters come back in parameters.
    /// </summary>
    void SendCommand(ushort command, ref Parameters parameters);

    /// <summary>
    /// As above, and the data that the other side answers is written into outputData.
    /// </summary>
    void SendCommand(ushort command, ref Parameters parameters, Stream outputData);

    /// <summary>
    /// As above, with length bytes of inputData sent along from its current position.
    /// </summary>
    void SendCommand(ushort command, ref Parameters parameters, Stream inputData, int length);

    void SetEventReceiver(ushort command, CommandReceiver receiver);
    void SetEventReceiver(ushort command, EventReceiver receiver);
    UnknownEventReceiver UnknownEvent { get; set; }

    event SurpriseRemovedDelegate SurpriseRemoved;

    bool Connected { get; }

    /// <summary>
    /// The most data bytes that one command can bring in or send out.
    /// </summary>
    int DataInSize { get; }
    int DataOutSize { get; }
  }
}
