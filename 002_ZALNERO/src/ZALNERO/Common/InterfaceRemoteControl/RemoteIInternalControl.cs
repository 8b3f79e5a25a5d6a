/*
 * Client-side proxy for the server's internal control object. Each method forwards to CallMethod
 * with the object id given at construction and a fixed method id.
 */
namespace ZALNERO.Common.InterfaceRemoteControl
{
  public class RemoteIInternalControl : IInternalControl
  {
    private readonly InterfaceCommClient commClient;
    private readonly int id;

    public RemoteIInternalControl(InterfaceCommClient commClient, int id)
    {
      this.commClient = commClient;
      this.id = id;
    }

    public void SetStructure(byte[] structure)
    {
      commClient.CallMethod(id, 1, new object[] {structure});
    }

    public IMasterInterface GetRootObject()
    {
      return commClient.CallMethod<IMasterInterface>(id, 4);
    }

    public void CleanUp()
    {
      // Nothing is sent when the link is already down.
      if (commClient.IsConnected)
      {
        commClient.CallMethod(id, 5);
      }      
    }
  }
}
