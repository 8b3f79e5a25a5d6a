/*
 * Receives method-call commands from the communication channel, finds the target object and method
 * by id, invokes the method by reflection and writes the return values or an exception back into
 * the reply. Every command handler leads into MethodCall, either directly or through the two
 * MultipartMethodCall overloads. Those overloads gather request data that arrives over several
 * commands in tmpInputStream, and they hand out large results piece by piece from tmpOutputStream.
 * Object ids map to live objects in objectDictionary, and after CleanUp ids 1 and 2 always belong
 * to this server and the root object. Delegate subscriptions made by the client are recorded so
 * that CleanUp can undo them after a reset or a surprise removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ZALNERO.Common.IoTools;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.InterfaceRemoteControl
{
  public class InterfaceCommServer : DynamicCommDefinition, IInternalControl
  {
    private readonly IStandardCommunication comm;
    /// <summary>
    /// Maps object ids from incoming calls to live objects. AddObjectIdToLookup fills it, and
    /// MethodCall and LookupObject read it.
    /// </summary>
    private readonly Dictionary<int, object> objectDictionary = new Dictionary<int, object>();
    /// <summary>
    /// Holds one entry per delegate the client has added and not yet removed. Each entry keeps the
    /// remove-method id and the original arguments for CleanUp.
    /// </summary>
    private readonly List<RemoveDelegateInfo> removeDelegateInfos = new List<RemoveDelegateInfo>();
    /// <summary>
    /// Message of the last exception that was turned into an error reply. A following
    /// GetExceptionParameters command returns it.
    /// </summary>
    private string exceptionMessage;
    /// <summary>
    /// Reply parameters of the call whose output is still being sent in parts. They are sent again
    /// with every later part.
    /// </summary>
    private Parameters lastParameters;
    /// <summary>
    /// Collects request data from the data parts until the call runs. It is replaced by a fresh
    /// stream after each call.
    /// </summary>
    private MemoryStream tmpInputStream = new MemoryStream();
    /// <summary>
    /// Result of a GetData call. It is read from its Position onward as each part is requested.
    /// </summary>
    private MemoryStream tmpOutputStream = new MemoryStream();
    private IMasterInterface rootObject;
    private readonly List<IBackwardsCompatibleHandler> backwardsCompatibleHandlers = new List<IBackwardsCompatibleHandler>();

    /// <summary>
    /// Registering this server as object 1 lets the client reach SetStructure, GetRootObject and
    /// CleanUp through the same call path as any other object.
    /// </summary>
    public InterfaceCommServer(IRemoteControl remoteControl) : base(true, remoteControl)
    {
      comm = remoteControl.Communication;
      comm.SetEventReceiver((ushort) Command.SimpleMethodCall, SimpleMethodCallHandler);
      comm.SetEventReceiver((ushort) Command.GetDataTwoStepMethodCall, GetDataTwoStepMethodCallHandler);
      comm.SetEventReceiver((ushort) Command.SetDataTwoStepMethodCall, SetDataTwoStepMethodCallHandler);
      comm.SetEventReceiver((ushort) Command.GetDataMethodCall, GetDataMethodCallHandler);
      comm.SetEventReceiver((ushort) Command.SetDataMethodCall, SetDataMethodCallHandler);
      comm.SetEventReceiver((ushort) Command.GetExceptionParameters, GetExceptionParametersHandler);
      comm.SetEventReceiver((ushort) Command.RemoveDelegate, RemoveDelegate);
      comm.SurpriseRemoved += CommSurpriseRemoved;
      AddObjectIdToLookup(1, this, typeof (IInternalControl));
    }

    /// <summary>
    /// Relies on SetRootObject having been called, because the root object is switched out of
    /// PC-controlled mode after the cleanup.
    /// </summary>
    private void CommSurpriseRemoved()
    {
      CleanUp();
      rootObject.SetPcControlledMode(PcControlMode.None);
    }

    private static void RemoveDelegate(ushort command, Parameters parameters, Stream data, int dataLength)
    {
      // Nothing to do
    }

    private void SimpleMethodCallHandler(ushort command, ref Parameters parameters, Stream data, int dataLength)
    {
      MethodCall(ref parameters, null, 0, null);
    }

    /// <summary>
    /// Second step of a two-step call: runs the method with the data gathered earlier by
    /// SetDataTwoStep commands as input, then returns its output in parts.
    /// </summary>
    private void GetDataTwoStepMethodCallHandler(ushort command, ref Parameters parameters, Stream data,
      int dataLength)
    {
      MultipartMethodCall(ref parameters, data, tmpInputStream, (int) tmpInputStream.Length);
    }

    /// <summary>
    /// First step of a two-step call: only buffers the request data. The method runs on the
    /// following GetDataTwoStep command.
    /// </summary>
    private void SetDataTwoStepMethodCallHandler(ushort command, ref Parameters parameters, Stream data, int dataLength)
    {
      MultipartMethodCall(ref parameters, data, dataLength);
    }

    /// <summary>
    /// Runs a call that has no bulk input, so the arguments come from the parameter block, and
    /// returns its output in parts.
    /// </summary>
    private void GetDataMethodCallHandler(ushort command, ref Parameters parameters, Stream data, int dataLength)
    {
      MultipartMethodCall(ref parameters, data, null, 0);
    }

    /// <summary>
    /// The method runs only once the last part has arrived, using the whole buffered input. Its
    /// return values go back in the parameter block.
    /// </summary>
    private void SetDataMethodCallHandler(ushort command, ref Parameters parameters, Stream data, int dataLength)
    {
      if (MultipartMethodCall(ref parameters, data, dataLength))
      {
        tmpInputStream.Position = 0;
        MethodCall(ref parameters, tmpInputStream, (int) tmpInputStream.Length, null);
        tmpInputStream = new MemoryStream();
      }
    }

    /// <summary>
    /// Answers with the text that WriteException stored for the preceding failed call.
    /// </summary>
    private void GetExceptionParametersHandler(ushort command, ref Parameters parameters, Stream data, int dataLength)
    {
      var writer = new StreamWriter(data);
      writer.Write(exceptionMessage);
      writer.Flush();
    }

    /// <summary>
    /// Appends one part of request data and reads the part counter at offset 12. It returns true
    /// when the counter is 0, which marks the last part.
    /// </summary>
    private bool MultipartMethodCall(ref Parameters parameters, Stream inputStream, int inputLength)
    {
      parameters.Position = 12;
      var part = parameters.Read<int>();
      StreamTools.Copy(inputStream, tmpInputStream, inputLength);
      return part == 0;
    }

    /// <summary>
    /// The first request of a GetData call runs the method into tmpOutputStream. Each later
    /// request, while unread output remains, only sends the next part together with the saved reply
    /// parameters. For example, with valueMaxSize 100 and a 250-byte result, the first reply
    /// carries 100 bytes and counter 2, the next carries 100 bytes and counter 1, and the last
    /// carries 50 bytes and counter 0.
    /// </summary>
    private void MultipartMethodCall(ref Parameters parameters, Stream output, Stream input, int dataLength)
    {
      var outputLength = (int) (tmpOutputStream.Length - tmpOutputStream.Position);

      if (outputLength > 0)
      {
        parameters.CopyFrom(lastParameters);
      }
      else
      {
        // Rewinds the buffered input, which GetDataTwoStep passes in as input.
        tmpInputStream.Position = 0;
        tmpOutputStream = new MemoryStream();
        MethodCall(ref parameters, input, dataLength, tmpOutputStream);
        if (tmpOutputStream.Length == 0)
        {
          // A call that wrote nothing to the stream still puts the first 30 bytes of its reply
          // parameters there, so there is always at least one part to send.
          tmpOutputStream.Write(parameters.Parameters8, 0, 30);
        }
        tmpOutputStream.Position = 0;
        outputLength = (int) tmpOutputStream.Length;
        // A copy is kept because parameters is this command's reply buffer and is overwritten for
        // later parts.
        lastParameters = parameters.Clone();
        tmpInputStream = new MemoryStream();
      }

      var wlength = Math.Min(outputLength, valueMaxSize);
      StreamTools.Copy(tmpOutputStream, output, wlength);
      // Number of parts still to come after this one. It is written back into the reply at offset
      // 12.
      var rest = Convert.ToInt32(Math.Ceiling((double) outputLength/valueMaxSize)) - 1;
      if (rest >= 0)
      {
        parameters.Position = 12;
        parameters.Write(rest);
      }
    }

    /// <summary>
    /// The parameter block starts with three ints: the object id, the method id and the id of the
    /// return type the client expects. Method ids that are not in methodDictionary are tried
    /// against the backwards-compatible handlers by name. When outputStream is null, return values
    /// go into the parameter block; otherwise they go into outputStream.
    /// </summary>
    private void MethodCall(ref Parameters parameters, Stream inputStream, int inputLength, Stream outputStream)
    {
      parameters.ResetPosition();

      var objectId = parameters.Read<int>();
      var methodId = parameters.Read<int>();
      var returnTypeId = parameters.Read<int>();
      try
      {
        var obj = objectDictionary[objectId];
        MethodInfo method = null;
        if (methodDictionary.ContainsKey(methodId))
        {
          method = methodDictionary[methodId];
          var usedReturnType = usedTypes[returnTypeId];
          var methodReturnType = GetReturnType(method);
          if (methodReturnType != null)
          {
            // A generic method declared to return T accepts any requested type. That type is then
            // used to close the generic method below.
            if (usedReturnType != method.ReturnType && method.ReturnType.Name != "T")
            {
              throw new ArgumentException("Types do not match.");
            }
            // Types of VariableDataLength, such as strings, lists and XML, can only be returned
            // through an output stream.
            if (GetTypeSize(usedReturnType) == VariableDataLength && outputStream == null)
            {
              throw new NotSupportedException();
            }
          }

          if (inputStream == null)
          {
            // Without a data stream, the arguments are read from the parameter block that follows
            // the three ids.
            inputStream = parameters.CreateReadStream();
          }
          var paras = ReadInputValues(inputStream, methodId);
          // The method is looked up again on the target's runtime type or one of its interfaces,
          // by name and exact parameter types, so that the invoked MethodInfo belongs to the
          // actual object.
          var m = FindMethod(obj, method.Name, GetParameterTypes(method));
          if (m.IsGenericMethod)
          {
            m = m.MakeGenericMethod(new[] {usedReturnType});
          }
          var res = m.Invoke(obj, paras);

          // Handle delegates
          if ((methodId & DelgateAddMask) == DelgateAddMask)
          {
            // An add-delegate call is recorded with the id of its remove counterpart, built by
            // clearing one bit and setting DelgateRemoveMask, and with the same arguments. CleanUp
            // can then detach the handler.
            var info = new RemoveDelegateInfo(objectId, (methodId & ~DelgateAddMask) | DelgateRemoveMask, paras);
            removeDelegateInfos.Add(info);
          }
          if ((methodId & DelgateRemoveMask) == DelgateRemoveMask)
          {
            // Drops the first matching record. The break is needed because removing from the list
            // inside foreach would throw on the next iteration.
            foreach (var remInfo in removeDelegateInfos)
            {
              if (remInfo.objectId == objectId && remInfo.methodId == methodId)
              {
                removeDelegateInfos.Remove(remInfo);
                break;
              }
            }
          }
          // End handle delegates

          parameters.Clear();

          if (outputStream == null)
          {
            WriteReturnValues(methodId, paras, res, ref parameters);
          }
          else
          {
            WriteReturnValues(methodId, paras, res, outputStream);
          }
        }
        else
        {
          // Recovers the method name from its id, then picks the first handler that knows that
          // name.
          var mName = knownMethodIds.Where(methodPair => methodPair.Value == methodId).Select(methodPair => methodPair.Key).FirstOrDefault();
          var backwardsCompatibleMethods = backwardsCompatibleHandlers.Where(handler => handler.HasMethod(mName)).FirstOrDefault();
          if (backwardsCompatibleMethods == null)
          {
            throw new NotSupportedException("MethodId unknown");
          }
          if ((methodId & DelgateAddMask) == DelgateAddMask || (methodId & DelgateRemoveMask) == DelgateRemoveMask)
          {
            throw new NotSupportedException("Delegates are not supported");
          }
          method = backwardsCompatibleMethods.GetMethodSignature(mName);
          var usedReturnType = usedTypes[returnTypeId];
          var methodReturnType = GetReturnType(method);
          if (methodReturnType != null)
          {
            if (usedReturnType != method.ReturnType && method.ReturnType.Name != "T")
            {
              throw new ArgumentException("Types do not match.");
            }
            if (GetTypeSize(usedReturnType) == VariableDataLength && outputStream == null)
            {
              throw new NotSupportedException();
            }
          }

          if (inputStream == null)
          {
            inputStream = parameters.CreateReadStream();
          }

          var types = GetParameterTypes(method);
          var paras = ReadInputValues(inputStream, types);

          var res = backwardsCompatibleMethods.CallMethod(mName, obj, paras);

          // Only Stream and by-ref parameters can carry values back, so every other position is
          // passed on as null.
          var changedTypes = types.Select(parameterType =>
              {
                if (parameterType == typeof(Stream) || parameterType.IsByRef)
                {
                  return parameterType;
                }
                return null;
              });
          var returnValueType = GetReturnType(method);

          parameters.Clear();
          if (outputStream == null)
          {
            WriteReturnValues(paras, changedTypes, res, returnValueType, ref parameters);
          }
          else
          {
            WriteReturnValues(paras, changedTypes, res, returnValueType, outputStream);
          }
        }
      }
      catch (TargetInvocationException tie)
      {
        // Reports the exception thrown inside the invoked method rather than the reflection
        // wrapper around it.
        WriteException(ref parameters, tie.InnerException);
      }
      catch (KeyNotFoundException)
      {
        // An object id missing from objectDictionary ends up here. Exceptions other than these two
        // propagate out of MethodCall.
        WriteException(ref parameters, new GeneralErrorException("Internal transmission error"));
      }
    }

    /// <summary>
    /// The reply holds the error code, the exception id and a flag byte that is 0 when a message
    /// exists. The message itself is kept for a GetExceptionParameters request. Exception types
    /// missing from exceptionIds get id 1 and a message prefixed with their full type name.
    /// </summary>
    private void WriteException(ref Parameters parameters, Exception exception)
    {
      parameters.Clear();
      parameters.Write((byte) ErrorCodes.Exception);
      var exType = exception.GetType();
      int exId;
      if (exceptionIds.ContainsKey(exType.FullName))
      {
        exId = exceptionIds[exType.FullName];
        exceptionMessage = exception.Message;
      }
      else
      {
        // Unknown exception
        exId = 1;
        exceptionMessage = exType.FullName + ": " + exception.Message;
      }
      parameters.Write(exId);
      parameters.Write((byte) (exception.Message != "" ? 0 : 1));
    }

    /// <summary>
    /// Searches the runtime type first, then each interface it implements, and returns null if
    /// nothing matches.
    /// </summary>
    private static MethodInfo FindMethod(object obj, string methodName, Type[] parameterTypes)
    {
      var type = obj.GetType();
      var method = FindMethod(type, methodName, parameterTypes);
      if (method != null)
      {
        return method;
      }
      foreach (var interfaceType in type.GetInterfaces())
      {
        method = FindMethod(interfaceType, methodName, parameterTypes);
        if (method != null)
        {
          return method;
        }
      }
      return null;
    }

    /// <summary>
    /// A method matches only if the name is equal and every parameter type is equal in order. j
    /// reaches the count only when no type differed.
    /// </summary>
    private static MethodInfo FindMethod(Type type, string methodName, Type[] parameterTypes)
    {
      var ms = type.GetMethods();
      var i = 0;
      foreach (var m in ms)
      {
        ParameterInfo[] paras;
        GetParameterTypes(ms[i++], out paras);
        if (methodName == m.Name && parameterTypes.Length == paras.Length)
        {
          var j = 0;
          foreach (var p in paras)
          {
            if (p.ParameterType != parameterTypes[j])
            {
              break;
            }
            j++;
          }
          if (j == parameterTypes.Length)
          {
            return m;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// The root is registered under the next free id. CleanUp later puts it back under id 2.
    /// </summary>
    public void SetRootObject(IMasterInterface rootObj)
    {
      rootObject = rootObj;
      AddObjectIdToLookup(currentObjectId++, rootObj, typeof (IMasterInterface));
    }

    /// <summary>
    /// Sends an event raised on the device to the client. If the delegate's parameter size fits the
    /// parameter block minus two slots, the values are packed there behind the two ids and sent as
    /// SmallDelegate. Otherwise they go in a separate stream sent with LargeDelegate.
    /// </summary>
    public void HandleEvent(int delegateId, int delegateTypeId, params object[] para)
    {
      var p = new Parameters();
      p.Write(delegateId);
      p.Write(delegateTypeId);
      var delegateIndex = delegateIds[usedTypes[delegateTypeId].FullName];
      if (delegateParameterSize[delegateIndex] < Parameters.ParameterNumber - 2)
      {
        var array = p.Parameters8;
        // Position 8 skips the delegate id and delegate type id already written.
        var writer = new BinaryWriter(new MemoryStream(array) {Position = 8});
        var i = 0;
        foreach (var value in para)
        {
          // Each value is written with the type recorded for its position in the delegate
          // signature, so para must follow that order.
          WriteValue(usedTypes[delegateParameterTypes[delegateIndex][i++]], value, writer);
        }
        p.CopyFrom(array, 0);
        comm.SendCommand((ushort) Command.SmallDelegate, ref p);
      }
      else
      {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        var i = 0;
        foreach (var value in para)
        {
          WriteValue(usedTypes[delegateParameterTypes[delegateIndex][i++]], value, writer);
        }
        stream.Position = 0;
        comm.SendCommand((ushort) Command.LargeDelegate, ref p, stream, (int) stream.Length);
      }
    }

    /// <summary>
    /// Also fills the id map used for incoming calls and collects objects that handle old method
    /// names. Adding an id that is already present throws from Dictionary.Add.
    /// </summary>
    protected override void AddObjectIdToLookup(int id, object obj, Type type)
    {
      base.AddObjectIdToLookup(id, obj, type);
      objectDictionary.Add(id, obj);

      var backwardsCompatibleHandler = obj as IBackwardsCompatibleHandler;
      if (backwardsCompatibleHandler != null)
        backwardsCompatibleHandlers.Add(backwardsCompatibleHandler);
    }

    /// <summary>
    /// Returns null rather than throwing for an unknown id.
    /// </summary>
    protected override object LookupObject(int id, Type type)
    {
      if (!objectDictionary.ContainsKey(id))
      {
        return null;
      }
      return objectDictionary[id];
    }

    /// <summary>
    /// Resets all object state before loading the new id tables, so objects from an earlier
    /// structure are disposed and forgotten.
    /// </summary>
    public void SetStructure(byte[] structure)
    {
      CleanUp();
      Initialize();
      LoadKnownIds(new MemoryStream(structure));
      ReadDefinitions();
    }

    private void UnpackStructure(byte[] structure)
    {
      var stream = new MemoryStream(structure);
      var reader = new StreamReader(stream);
      var str = reader.ReadToEnd();
      var strings = str.Split(';');
      var index = 0;
      index = ReadDictionary(knownTypeIds, strings, index);
      index = ReadDictionary(knownMethodIds, strings, index);
      index = ReadDictionary(knownDelegateIds, strings, index);
      ReadDictionary(knownExceptionIds, strings, index);
    }

    /// <summary>
    /// Reads a count followed by that many name,number pairs and returns the index after them. For
    /// example, the entries 2, a,1 and b,2, starting at index 0, fill two dictionary entries and
    /// return 3.
    /// </summary>
    private static int ReadDictionary(Dictionary<string, int> dictionary, string[] textObjects, int start)
    {
      dictionary.Clear();
      int count = XmlConvert.ToInt32(textObjects[start]);
      for (var i = start + 1; i < start + 1 + count; i++)
      {
        var pair = textObjects[i].Split(',');
        dictionary.Add(pair[0], XmlConvert.ToInt32(pair[1]));
      }
      return start + 1 + count;
    }

    public IMasterInterface GetRootObject()
    {
      return rootObject;
    }

    /// <summary>
    /// Detaches every delegate the client added by calling its remove method with the original
    /// arguments. It then disposes registered disposable objects other than this server and the
    /// root, and restores the start state: this server as id 1, the root as id 2, and 3 as the next
    /// id.
    /// </summary>
    public void CleanUp()
    {
      foreach (var d in removeDelegateInfos)
      {
        var obj = objectDictionary[d.objectId];
        var method = methodDictionary[d.methodId];
        var para = GetParameterTypes(method);
        var paraObjs = d.delegateObject;
        var paraArray = new Type[para.Length];
        para.CopyTo(paraArray, 0);

        var remMethod = FindMethod(obj, method.Name, paraArray);
        remMethod.Invoke(obj, paraObjs);
      }
      removeDelegateInfos.Clear();
      // This server and the root outlive the session, so they are not disposed.
      foreach (var obj in objectIds.Keys.OfType<IDisposable>().Where(obj => !(obj is IInternalControl) && !(obj is IMasterInterface)))
      {
        obj.Dispose();
      }
      objectIds.Clear();
      objectDictionary.Clear();
      backwardsCompatibleHandlers.Clear();
      AddObjectIdToLookup(1, this, typeof (IInternalControl));
      AddObjectIdToLookup(2, rootObject, typeof (IMasterInterface));
      currentObjectId = 3;
      delegateLookup.Clear();
      delegateIds.Clear();
    }

    #region Nested type: RemoveDelegateInfo

    /// <summary>
    /// Remembers how to undo one delegate subscription: the target object, the remove-method id and
    /// the arguments passed when the delegate was added.
    /// </summary>
    private struct RemoveDelegateInfo
    {
      public readonly object[] delegateObject;
      public readonly int methodId;
      public readonly int objectId;

      public RemoveDelegateInfo(int objId, int methId, object[] delegateObj)
      {
        objectId = objId;
        methodId = methId;
        delegateObject = delegateObj;
      }
    }

    #endregion
  }
}
