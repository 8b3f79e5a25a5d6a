/*
 * Defines what a remote-control endpoint supplies: proxy and event-handler factories, the
 * available types, the channel, the known-id table and a base namespace.
 */
using System;
using System.IO;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.InterfaceRemoteControl
{
  public interface IRemoteControl
  {
    object CreateRemoteObject(int id, Type type);
    object CreateEventHandler(int delegateId, int delegateTypeId, Type type);
    Type[] AvailableTypes { get; }
    IStandardCommunication Communication { get; }
    Stream KnownIds { get; }
    void Connected();
    string BaseNameSpace { get; }
  }
}
