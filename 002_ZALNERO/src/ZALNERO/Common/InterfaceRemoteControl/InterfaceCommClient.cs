/*
 * Turns local calls on remote objects into protocol commands and sends callbacks from the host to
 * registered delegates. CallMethod picks a transport from methodCommand. Arguments that fit go
 * inside the Parameters block after a 12-byte header. Larger ones are serialized to a stream and
 * sent in numbered chunks, and results come back the same way. Delegates passed as arguments get
 * ids through AddDelegate, and the callback receivers later find them by those ids. Connected
 * clears all proxies and ids before the structure is sent again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.InterfaceRemoteControl {
	/// <summary>
	/// Client side of the remote control: forwards method calls to the remote objects and dispatches delegate callbacks.
	/// </summary>
	public class InterfaceCommClient : DynamicCommDefinition {
		/// <summary>
		/// Taken from the remote control and used for every send and callback registration.
		/// </summary>
		private readonly IStandardCommunication comm;
		/// <summary>
		/// Proxy for object id 1, which carries the structure, root object and clean-up calls.
		/// </summary>
		private readonly IInternalControl internalControl;
		/// <summary>
		/// Keyed by remote object id and then by interface type, so one remote object can have a
		/// separate proxy per interface.
		/// </summary>
		private readonly Dictionary<int, Dictionary<Type, object>> objectLookup = new Dictionary<int, Dictionary<Type, object>>();
		/// <summary>
		/// Next delegate id, starting at 0 and raised only inside the lock in AddDelegate.
		/// </summary>
		private int delegateCounter;
	    private ObjectsInvalidDelegate objectsInvalid;

		/// <summary>
		/// Creates a new CommClient that uses the known ids and the communication of the passed remote control.
		/// </summary>
		public InterfaceCommClient(IRemoteControl remoteControl)
			: base(false, remoteControl) {
			LoadKnownIds(remoteControl.KnownIds);
			Initialize();
			ReadDefinitions();

			comm = remoteControl.Communication;
			comm.SetEventReceiver((UInt16)Command.SmallDelegate, ReciveSmallDelegate);
			comm.SetEventReceiver((UInt16)Command.LargeDelegate, ReciveLargeDelegate);
			// Commands other than the two callback ones go to a handler that returns false for all
			// of them.
			comm.UnknownEvent = UnknownEventHandler;

			// CleanUp later resets currentObjectId to 2, past this fixed id 1.
			internalControl = new RemoteIInternalControl(this, 1);
		}

		private bool UnknownEventHandler(ushort command, ref Parameters parameters, Stream stream, int length) {
			return false;
		}

		/// <summary>
		/// The whole argument list fits in the parameter block: a delegate id and a method id, then
		/// the values.
		/// </summary>
		public void ReciveSmallDelegate(ushort command, Parameters parameters, Stream data, int dataLength) {
			int delegateId = parameters.ReadInt32();
			int methodId = parameters.ReadInt32();
			// The method id gives the delegate type, whose full name gives the id that keys that
			// delegate's parameter type list.
			int methodTypeId = delegateIds[usedTypes[methodId].FullName];
			object[] objects = new object[delegateParameterTypes[methodTypeId].Count];
			int i = 0;
			MemoryStream paramStream = new MemoryStream(parameters.Parameters8);
			// Skips the two 4-byte ids already read.
			paramStream.Position = 8;
			BinaryReader reader = new BinaryReader(paramStream);
			foreach (int parameterTypeId in delegateParameterTypes[methodTypeId]) {
				var type = usedTypes[parameterTypeId];
				ReadValue(ref objects[i++], type, reader);
			}
			reader.Close();
			paramStream.Close();
			// Throws KeyNotFoundException if the delegate id was removed with RemoveDelegate.
			delegateLookup[delegateId].Method.Invoke(delegateLookup[delegateId].Target, BindingFlags.Default, null, objects, null);
		}

		public bool IsConnected {
			get { return remoteControl.Communication.Connected; }
		}

		/// <summary>
		/// Same header as the small callback, but the values are read from the data stream instead
		/// of the parameter block.
		/// </summary>
		public void ReciveLargeDelegate(ushort command, Parameters parameters, Stream data, int dataLength) {
			int delegateId = parameters.ReadInt32();
			int methodId = parameters.ReadInt32();
			int methodTypeId = delegateIds[usedTypes[methodId].FullName];
			object[] objects = new object[delegateParameterTypes[methodTypeId].Count];
			int i = 0;
			BinaryReader reader = new BinaryReader(data);
			foreach (int parameterTypeId in delegateParameterTypes[methodTypeId]) {
				var type = usedTypes[parameterTypeId];
				ReadValue(ref objects[i++], type, reader);
			}
			// Closing the BinaryReader also closes the data stream.
			reader.Close();
			delegateLookup[delegateId].Method.Invoke(delegateLookup[delegateId].Target, BindingFlags.Default, null, objects, null);
		}

		public void CallMethod(int objId, int methodId) {
			CallMethod<object>(objId, methodId, new object[0]);
		}

		public void CallMethod(int objId, int methodId, object[] objects) {
			CallMethod<object>(objId, methodId, objects);
		}

		public T CallMethod<T>(int objId, int methodId) {
			return CallMethod<T>(objId, methodId, new object[0]);
		}

	    /// <summary>
	    /// Every request starts with object id, method id and result type id, 12 bytes in all, so
	    /// later data starts at offset 12.
	    /// </summary>
	    public T CallMethod<T>(int objId, int methodId, object[] objects) {
            Type resulttype = typeof (T);
            // Untyped calls map to void, so the type id lookup asks for no result.
            if (resulttype == typeof (object))
                resulttype = typeof (void);
            int typeid = typeIds[GetName(resulttype)];
            var command = methodCommand[methodId];
            Parameters param = new Parameters();
            param.Write(objId);
            param.Write(methodId);
            param.Write(typeid);

            MemoryStream stream = null;

            {
                byte[] bytes;
                MemoryStream stream1;
                BinaryWriter bw1;
                int j1;

                // These two commands carry the arguments inside the parameter block. The others
                // serialize them to a separate stream for chunked sending.
                if (command == Command.SimpleMethodCall || command == Command.GetDataMethodCall) {
                    j1 = 0;
                    bytes = param.Parameters8;
                    stream1 = new MemoryStream(bytes);
                    stream1.Position = 12;
                    bw1 = new BinaryWriter(stream1);
                    foreach (var o in objects) {
                        // The j-th entry of methodTypes for this method is the type id of the j-th
                        // argument, so objects must follow the declared order.
                        WriteValue(usedTypes[methodTypes[methodId][j1]], o, bw1);
                        j1++;
                    }
                    param.CopyFrom(bytes, 0);
                    bw1.Close();
                    stream1.Close();
                } else {
                    stream = new MemoryStream();
                    var bw = new BinaryWriter(stream);
                    var j = 0;
                    foreach (var o in objects) {
                        WriteValue(usedTypes[methodTypes[methodId][j]], o, bw);
                        j++;
                    }
                    stream.Position = 0;
                }
            }

            switch (command) {
                case Command.SimpleMethodCall: {
                    // The reply comes back in param, and the return values are read from it.
                    comm.SendCommand((ushort)Command.SimpleMethodCall, ref param);
                    var returnValue = ReadReturnValues<T>(methodId, objects, ref param);
                    return returnValue;
                }
                case Command.SetDataMethodCall: {
                    SendMultiBulk(Command.SetDataMethodCall, ref param, stream);
                    // Rewinds the reply so it is read from its start.
                    param.ResetPosition();
                    var returnValue = ReadReturnValues<T>(methodId, objects, ref param);
                    return returnValue;
                }
                case Command.GetDataMethodCall: {
                    var ms2 = new MemoryStream();
                    GetMultiBulk(Command.GetDataMethodCall, ref param, ms2);
                    ms2.Position = 0;
                    var reader1 = new BinaryReader(ms2);
                    return ReadReturnValues<T>(methodId, objects, reader1);
                }
                // Two steps: the arguments go out in chunks under the set command, then the result
                // is fetched in chunks under the get command, using the reply parameters of the
                // first step.
                case Command.SetDataTwoStepMethodCall: {
                    var ms2 = new MemoryStream();
                    SendMultiBulk(Command.SetDataTwoStepMethodCall, ref param, stream);
                    GetMultiBulk(Command.GetDataTwoStepMethodCall, ref param, ms2);
                    ms2.Position = 0;
                    var reader = new BinaryReader(ms2);
                    return ReadReturnValues<T>(methodId, objects, reader);
                }
                default:
                    throw new ArgumentException("Invalid command id.");
            }
        }

		/// <summary>
		/// Removes the delegate from both maps before telling the host. An unknown id throws at the
		/// first lookup.
		/// </summary>
		public void RemoveDelegate(int id) {
			lock (this) {
				var del = delegateLookup[id];
				delegateCheck.Remove(del);
				delegateLookup.Remove(id);
			}
			Parameters p = new Parameters();
			p.Write(id);
			comm.SendCommand((ushort)Command.RemoveDelegate, ref p);
		}

		/// <summary>
		/// Sends the definition stored in internalControl.
		/// </summary>
		public void SendStructurToServer() {
			internalControl.SetStructure(PackStructure());
		}

		/// <summary>
		/// Gets a reference of the master object on the remote launcher.
		/// </summary>
		public IMasterInterface GetRootObject() {
			return internalControl.GetRootObject();
		}

		/// <summary>
		/// Called when the remote connection is lost and all proxy and delegate objects have to be removed.
		/// </summary>
		public event ObjectsInvalidDelegate ObjectsInvalid {
			// Retries until no other thread changed the field between reading it and swapping in
			// the combined delegate, so concurrent subscriptions are not lost.
			add {
				ObjectsInvalidDelegate newComplete;
				ObjectsInvalidDelegate initialValue;
				do {
					initialValue = objectsInvalid;
					newComplete = (ObjectsInvalidDelegate)Delegate.Combine(initialValue, value);
				} while (Interlocked.CompareExchange(ref objectsInvalid, newComplete, initialValue) != initialValue);

			}
			remove {
				ObjectsInvalidDelegate newComplete;
				ObjectsInvalidDelegate initialValue;
				do {
					initialValue = objectsInvalid;
					newComplete = (ObjectsInvalidDelegate)Delegate.Remove(initialValue, value);
				} while (Interlocked.CompareExchange(ref objectsInvalid, newComplete, initialValue) != initialValue);
				
			}
	    }

		/// <summary>
		/// Performs clean up functions before a new definition is loaded.
		/// </summary>
		public void CleanUp() {
			// Handlers run while the lookups are still filled; the lookups are cleared only
			// afterwards.
			var handler = objectsInvalid;
			if (handler != null)
				handler();
			objectIds.Clear();
			objectLookup.Clear();
			internalControl.CleanUp();
			currentObjectId = 2;
		}


		public override void Connected() {
			// Old proxies and ids go before the base connect handling, and the structure is sent
			// once the base is set up.
			CleanUp();
			base.Connected();
			SendStructurToServer();
		}

		protected override void AddObjectIdToLookup(int id, object obj, Type type) {
			base.AddObjectIdToLookup(id, obj, type);
			if (!objectLookup.ContainsKey(id))
				objectLookup.Add(id, new Dictionary<Type, object>());
			// Adding the same id and type twice throws ArgumentException from Dictionary.Add.
			objectLookup[id].Add(type, obj);
		}

		protected override object LookupObject(int id, Type type) {
			if (objectLookup.ContainsKey(id) && objectLookup[id].ContainsKey(type)) {
				return objectLookup[id][type];
			}
			return null;
		}

		protected override object CreateObject(int objId, Type type) {
			return remoteControl.CreateRemoteObject(objId, type);
		}

		/// <summary>
		/// Stores the passed delegate and returns the id of it.
		/// </summary>
		protected override int AddDelegate(Delegate delegatePar) {
			// The lock keeps the counter and both maps consistent. A delegate already stored,
			// equal by target and method, gets its existing id back.
			lock (this) {
				int id;
				if (delegateCheck.TryGetValue(delegatePar, out id))
					return id;

				delegateLookup.Add(delegateCounter, delegatePar);
				delegateCheck.Add(delegatePar, delegateCounter);
			    return delegateCounter++;
			}
		}

		private void SendMultiBulk(Command command, ref Parameters parameters, Stream inputData) {
			// Chunk count, e.g. 2500 bytes with valueMaxSize 1000: Ceiling(2.5) is 3, so the
			// chunks carry 2, 1 and 0 with 1000, 1000 and 500 bytes.
			int parts = Convert.ToInt32(Math.Ceiling((double)inputData.Length / valueMaxSize));
			parts--;
			int remainingBytes = (int)inputData.Length;
			Parameters lastParam = new Parameters();
			while (parts >= 0) {
				int bytesToSend = Math.Min(remainingBytes, valueMaxSize);
				lastParam = parameters.Clone();
				// The remaining-chunk number goes right after the 12-byte header of a fresh copy,
				// so each chunk keeps the original header.
				lastParam.Position = 12;
				lastParam.Write(parts);

				comm.SendCommand((ushort)command, ref lastParam, inputData, bytesToSend);
				parts--;
				remainingBytes -= bytesToSend;
			}
			// The caller receives the reply parameters of the final chunk.
			parameters.CopyFrom(lastParam);
		}

		/// <summary>
		/// Keeps asking, passing outputData each time, until the reply's number at offset 12 is
		/// zero or less.
		/// </summary>
		private void GetMultiBulk(Command command, ref Parameters parameters, MemoryStream outputData) {
			int parts;
			do {
				comm.SendCommand((ushort)command, ref parameters, outputData);
				parameters.Position = 12;
				parts = parameters.Read<int>();
			} while (parts > 0);
		}

		/// <summary>
		/// Sends the raw known-ids stream, rewound and read at its full length.
		/// </summary>
		private byte[] PackStructure() {
			Stream strm = remoteControl.KnownIds;
			byte[] data = new byte[strm.Length];
			strm.Position = 0;
			strm.Read(data, 0, (int)strm.Length);
			return data;
		}

		/// <summary>
		/// Writes the count, then key,value pairs each ended by a semicolon, e.g. a=1, b=2 gives
		/// "2;a,1;b,2;".
		/// </summary>
		private static void WriteDictionary(Dictionary<string, int> dictionary, StreamWriter streamWriter) {
			streamWriter.Write(dictionary.Count + ";");
			foreach (var value in dictionary) {
				streamWriter.Write(value.Key + "," + value.Value + ";");
			}
		}
	}
}
