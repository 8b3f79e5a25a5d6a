/*
 * Defines the command codes used on the channel, the event codes, and the error flag written at
 * the start of an error reply. Each two-step command code is its one-step counterpart's code plus
 * 1.
 */
namespace ZALNERO.Common.InterfaceRemoteControl
{
  public enum Command
  {
    Ping = 0x00,
    SimpleMethodCall = 0x100,
    SmallDelegate = 0x200,
    RemoveDelegate = 0x400,
    GetDataMethodCall = 0x4100,
    GetExceptionParameters = 0x4200,
    GetDataTwoStepMethodCall = 0x4101,
    SetDataMethodCall = 0x8100,
    SetDataTwoStepMethodCall = 0x8101,
    LargeDelegate = 0x8200
  }

  public enum Events
  {
    SimpleEvent = 0x1000,
    GetDataEvent = 0x5000,
    SetDataEvent = 0x9000
  }

  public enum ErrorCodes
  {
    NoError,
    Exception
  }
}
