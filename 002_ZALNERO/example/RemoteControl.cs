/*
 * The library caller's part for one side of the link: the types both sides share, the link, the
 * known ids, the proxies for remote objects (client side) and the delegates that forward device
 * events to the client (server side).
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.InterfaceRemoteControl;
using ZALNERO.Common.StandardCommunication;

namespace RemoteControlExample
{
  public class RemoteControl : IRemoteControl
  {
    public RemoteControl(IStandardCommunication communication, params Type[] availableTypes)
    {
      Communication = communication;
      AvailableTypes = availableTypes;
    }

    public InterfaceCommClient Client { get; set; }
    public InterfaceCommServer Server { get; set; }

    public virtual object CreateRemoteObject(int id, Type type)
    {
      if (type == typeof (IMasterInterface)) return new RemoteIMasterInterface(Client, id);
      if (type == typeof (IBatteryIndicator)) return new RemoteIBatteryIndicator(Client, id);
      throw new NotSupportedException(type.FullName);
    }

    /// <summary>
    /// A delegate of the asked type whose arguments go to the client through HandleEvent.
    /// </summary>
    public object CreateEventHandler(int delegateId, int delegateTypeId, Type type)
    {
      var parameters = type.GetMethod("Invoke").GetParameters()
        .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
      var values = Expression.NewArrayInit(typeof (object), parameters.Select(p => Expression.Convert(p, typeof (object))));
      var call = Expression.Call(Expression.Constant(Server), typeof (InterfaceCommServer).GetMethod("HandleEvent"),
        Expression.Constant(delegateId), Expression.Constant(delegateTypeId), values);
      return Expression.Lambda(type, call, parameters).Compile();
    }

    public Type[] AvailableTypes { get; }
    public IStandardCommunication Communication { get; }
    public Stream KnownIds { get; set; } = new MemoryStream();

    public void Connected()
    {
    }

    public string BaseNameSpace
    {
      get { return "ZALNERO"; }
    }
  }
}
