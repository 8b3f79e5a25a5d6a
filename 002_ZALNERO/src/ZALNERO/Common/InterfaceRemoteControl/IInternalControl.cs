/*
 * Control object that the server registers under object id 1.
 */
namespace ZALNERO.Common.InterfaceRemoteControl
{
  internal interface IInternalControl
  {
    void SetStructure(byte[] structure);
    IMasterInterface GetRootObject();
    void CleanUp();
  }
}
