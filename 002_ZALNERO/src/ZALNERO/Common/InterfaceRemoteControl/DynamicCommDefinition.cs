/*
 * Builds numeric ids and wire sizes for the types, methods, delegates and exceptions a
 * remote-control link exposes, and reads and writes call arguments and results as binary data
 * keyed by those ids. Initialize registers void, the primitive types and the base interfaces.
 * ReadDefinitions then walks remoteControl.AvailableTypes through ReadTypeDefinition, which
 * recurses into return, parameter and element types before AddMethod gives each method an id, its
 * type lists and a Command chosen by payload size. LoadKnownIds and SaveKnownIds keep the
 * name-to-id tables as XML so later runs reuse the same numbers. At call time ReadValue and
 * WriteValue dispatch on TypeCode and hand objects, collections, streams, delegates and structs to
 * ReadObject and WriteObject, which share objectIds and the delegate tables across calls; the
 * virtual hooks LookupObject, CreateObject and AddDelegate return null or -1 in this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using ZALNERO.Common.StandardCommunication;
using InterfaceRemoteControlClient.Serialization;

namespace ZALNERO.Common.InterfaceRemoteControl
{
    /// <summary>
    /// Defines the type, method, delegate and exception ids used for the remote control communication
    /// </summary>
    public abstract partial class DynamicCommDefinition
    {
        /// <summary>
        /// Wire size for any value whose length varies, such as strings, collections and objects
        /// without a fixed-size serializer. GetTypeSize and AddValueType both return it, so it
        /// feeds the size checks in AddMethod.
        /// </summary>
        internal const int VariableDataLength = 64;
        /// <summary>
        /// Ored into a method id to form the methodTypes key that holds the type ids of the
        /// parameters travelling back to the caller. For example, method 105 keeps its inputs under
        /// 105 and its returned Stream or ref parameters under 0x10069.
        /// </summary>
        private const int ReturnParametersMask = 0x00010000;
        
        /// <summary>
        /// High bits that GetMethodId sets on event add_ and remove_ accessors, so both accessors
        /// of one event share the same low id and differ only in this flag.
        /// </summary>
        protected const int DelgateAddMask = 0x40000000;
        protected const int DelgateRemoveMask = 0x20000000;

        /// <summary>
        /// Set by Connected to the smaller of the link's input and output data sizes.
        /// </summary>
        protected internal int valueMaxSize;
        /// <summary>
        /// Static cache for GetName, filled only for generic types, so the string built for a type
        /// such as IList&lt;int&gt; is reused by every instance.
        /// </summary>
        private static readonly Dictionary<Type, string> TypeNameCache = new Dictionary<Type, string>();
        private readonly bool isServer;

        /// <summary>
        /// Shared by every instance. GetTypeSize, ReadObject and WriteObject consult it before
        /// falling back to struct marshalling or object ids.
        /// </summary>
        private static readonly SerializationFactory SerializationFactory = new SerializationFactory();

        /// <summary>
        /// Next id handed to an object that WriteObject sees for the first time. 0 on the wire
        /// means null, and counting starts at 2.
        /// </summary>
        protected internal int currentObjectId = 2;
        /// <summary>
        /// Maps each object already sent to its id, so sending the same instance again reuses that
        /// id instead of allocating a new one.
        /// </summary>
        protected internal Dictionary<object, int> objectIds = new Dictionary<object, int>();

        /// <summary>
        /// Name-to-id tables built during this session; SaveKnownIds writes these out.
        /// </summary>
        protected internal Dictionary<string, int> typeIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> methodIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> delegateIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> exceptionIds = new Dictionary<string, int>();


        /// <summary>
        /// Ids read by LoadKnownIds. The Get*Id helpers prefer these to fresh counter values, so a
        /// name keeps its id across runs.
        /// </summary>
        protected internal Dictionary<string, int> knownTypeIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> knownMethodIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> knownDelegateIds = new Dictionary<string, int>();
        protected internal Dictionary<string, int> knownExceptionIds = new Dictionary<string, int>();


        /// <summary>
        /// Wire size in bytes for each registered type name. AddMethod sums these, and ReadStruct
        /// and WriteStruct read them back.
        /// </summary>
        protected internal Dictionary<string, int> typeSizes = new Dictionary<string, int>();

        /// <summary>
        /// Reverse of typeIds, turning an id received on the wire or stored in methodTypes back
        /// into a Type.
        /// </summary>
        protected internal Dictionary<int, Type> usedTypes = new Dictionary<int, Type>();
        /// <summary>
        /// Per method id, the type ids of all parameters in declaration order. Under methodId |
        /// ReturnParametersMask the same positions hold a type id only for Stream and by-ref
        /// parameters, and 0 for the rest.
        /// </summary>
        protected internal Dictionary<int, IList<int>> methodTypes = new Dictionary<int, IList<int>>();
        /// <summary>
        /// Method id to the type id of its return type.
        /// </summary>
        protected internal Dictionary<int, int> methodReturnType = new Dictionary<int, int>();
        protected internal Dictionary<int, MethodInfo> methodDictionary = new Dictionary<int, MethodInfo>();
        protected internal Dictionary<int, EventInfo> eventDictionary = new Dictionary<int, EventInfo>();
        /// <summary>
        /// Transfer command that AddMethod chose from the parameter and return sizes.
        /// </summary>
        protected internal Dictionary<int, Command> methodCommand = new Dictionary<int, Command>();

        /// <summary>
        /// Summed parameter sizes and parameter type ids of each delegate's Invoke method, keyed by
        /// delegate id.
        /// </summary>
        protected internal Dictionary<int, int> delegateParameterSize = new Dictionary<int, int>();
        protected internal Dictionary<int, IList<int>> delegateParameterTypes = new Dictionary<int, IList<int>>();

        protected internal Dictionary<int, Type> exceptionTypes = new Dictionary<int, Type>();


        /// <summary>
        /// Two-way map between delegates received by ReadObject and their remote object ids, so the
        /// same remote id always yields the same local delegate instance and delegateCheck can map
        /// it back.
        /// </summary>
        protected internal Dictionary<int, Delegate> delegateLookup = new Dictionary<int, Delegate>();
        protected internal Dictionary<Delegate, int> delegateCheck = new Dictionary<Delegate, int>();

        /// <summary>
        /// Counters for fresh ids. Types start at 100 so they stay above the TypeCode values used
        /// as ids for the standard types.
        /// </summary>
        protected internal int nextTypeId = 100;
        protected internal int nextMethodId = 1;
        protected internal int nextDelegateId = 1;
        private int nextExceptionId = 1;

        protected IRemoteControl remoteControl;
        protected int bulkcount;
        /// <summary>
        /// Checked by GetReturnType and GetParameterTypes, which treat open generic methods
        /// differently on Windows CE.
        /// </summary>
        private static readonly bool IsWindowsCe = (Environment.OSVersion.Platform == PlatformID.WinCE);

        #region Constructor

        protected DynamicCommDefinition() { }

        /// <summary>
        /// Stores the role and the remote control object, then builds the built-in definitions.
        /// isServer later decides how Stream values are wrapped on read and write.
        /// </summary>
        protected DynamicCommDefinition(bool isServer, IRemoteControl remoteControl)
            : this()
        {
            this.isServer = isServer;
            this.remoteControl = remoteControl;

            Initialize();
        }

        #endregion

        #region Setup

        /// <summary>
        /// Clears the per-session tables and counters and re-registers the built-in types and
        /// exceptions. The known-id tables, objectIds, the delegate lookups, delegateParameterTypes
        /// and nextDelegateId are left as they are.
        /// </summary>
        protected void Initialize()
        {
            typeIds.Clear();
            methodIds.Clear();
            typeSizes.Clear();
            usedTypes.Clear();
            methodTypes.Clear();
            methodReturnType.Clear();
            methodDictionary.Clear();
            eventDictionary.Clear();
            methodCommand.Clear();

            delegateIds.Clear();
            delegateParameterSize.Clear();
            exceptionIds.Clear();
            exceptionTypes.Clear();

            nextTypeId = 100;
            nextMethodId = 1;
            nextExceptionId = 1;


            #region Types

            // void is registered through the counter rather than by TypeCode, so without a known
            // id it gets 100, with size 0.
            AddType(typeof(void), typeof(void).FullName, 0);

            // Each standard type uses its TypeCode value as its id, e.g. Int32 gets 9 and Decimal
            // 15, with the size from GetTypeSize.
            AddStandardType(typeof(bool));
            AddStandardType(typeof(byte));
            AddStandardType(typeof(sbyte));
            AddStandardType(typeof(char));
            AddStandardType(typeof(short));
            AddStandardType(typeof(ushort));
            AddStandardType(typeof(int));
            AddStandardType(typeof(uint));
            AddStandardType(typeof(float));
            AddStandardType(typeof(long));
            AddStandardType(typeof(ulong));
            AddStandardType(typeof(double));
            AddStandardType(typeof(decimal));

            // object and then the two control interfaces, with their methods, are registered
            // before any user type, so their ids come first.
            ReadTypeDefinition(typeof(object));
            ReadTypeDefinition(typeof(IInternalControl));
            ReadTypeDefinition(typeof(IMasterInterface));

            #endregion

            #region Methods

            // Methods of the interfaces registered above took ids counting from 1. From here fresh
            // method ids start at 100, unless a known id applies.
            nextMethodId = 100;

            #endregion

            #region Exceptions

            // Exception and NotSupportedException are added on every Initialize; without known ids
            // they get 1 and 2. CreateException treats id 1 as the plain Exception.
            int id = GetExceptionId(typeof(Exception).FullName);
            exceptionIds.Add(typeof(Exception).FullName, id);
            exceptionTypes.Add(id, typeof(Exception));

            id = GetExceptionId(typeof(NotSupportedException).FullName);
            exceptionIds.Add(typeof(NotSupportedException).FullName, id);
            exceptionTypes.Add(id, typeof(NotSupportedException));

            #endregion
        }


        /// <summary>
        /// Loads the XML written by SaveKnownIds: a root holding Types, Methods, Delegates and
        /// Exceptions elements, each with a next...Id attribute and child elements carrying name
        /// and id. The next-id counters are overwritten from the file.
        /// </summary>
        protected void LoadKnownIds(Stream data)
        {
            // An XmlException is swallowed, leaving whatever tables were filled before it. Other
            // failures still escape, such as a duplicate name within one section, which makes
            // Dictionary.Add throw.
            try
            {
                knownTypeIds.Clear();
                knownMethodIds.Clear();
                knownDelegateIds.Clear();
                knownExceptionIds.Clear();

                XmlDocument dom = XmlTools.XmlHelper.Load(data);
                XmlElement typesElement = XmlTools.XmlHelper.SelectSingleNode(dom.DocumentElement, "Types");
                nextTypeId = XmlConvert.ToInt32(typesElement.GetAttribute("nextTypeId"));
                foreach (XmlElement element in typesElement)
                {
                    knownTypeIds.Add(element.GetAttribute("name"), XmlConvert.ToInt32(element.GetAttribute("id")));
                }

                XmlElement methodsElement = XmlTools.XmlHelper.SelectSingleNode(dom.DocumentElement, "Methods");
                nextMethodId = XmlConvert.ToInt32(methodsElement.GetAttribute("nextMethodId"));
                foreach (XmlElement element in methodsElement)
                {
                    knownMethodIds.Add(element.GetAttribute("name"), XmlConvert.ToInt32(element.GetAttribute("id")));
                }

                XmlElement delegatesElement = XmlTools.XmlHelper.SelectSingleNode(dom.DocumentElement, "Delegates");
                nextDelegateId = XmlConvert.ToInt32(delegatesElement.GetAttribute("nextDelegateId"));
                foreach (XmlElement element in delegatesElement)
                {
                    knownDelegateIds.Add(element.GetAttribute("name"), XmlConvert.ToInt32(element.GetAttribute("id")));
                }

                XmlElement exceptionsElement = XmlTools.XmlHelper.SelectSingleNode(dom.DocumentElement, "Exceptions");
                nextExceptionId = XmlConvert.ToInt32(exceptionsElement.GetAttribute("nextExceptionId"));
                foreach (XmlElement element in exceptionsElement)
                {
                    knownExceptionIds.Add(element.GetAttribute("name"),
                        XmlConvert.ToInt32(element.GetAttribute("id")));
                }
            }
            catch (XmlException)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Writes the ids assigned in this session, not the known tables, in the layout
        /// LoadKnownIds reads. Each section is sorted by id and carries its current next-id
        /// counter.
        /// </summary>
        protected void SaveKnownIds(Stream data)
        {
            XmlDocument dom = XmlTools.XmlHelper.CreateDocument("KnownIds");

            AddDictionary(dom.DocumentElement, typeIds, "Type", nextTypeId);
            AddDictionary(dom.DocumentElement, methodIds, "Method", nextMethodId);
            AddDictionary(dom.DocumentElement, delegateIds, "Delegate", nextDelegateId);
            AddDictionary(dom.DocumentElement, exceptionIds, "Exception", nextExceptionId);

            dom.Save(data);
        }

        /// <summary>
        /// Classes whose root base type is Exception get only an exception id. Every other
        /// available type goes through ReadTypeDefinition, which recurses into the types it
        /// references.
        /// </summary>
        protected void ReadDefinitions()
        {
            foreach (Type type in remoteControl.AvailableTypes)
            {
                Type rootType = GetRootType(type);
                if (GetRootType(rootType) == typeof(Exception))
                {
                    int id = GetExceptionId(type.FullName);
                    exceptionIds.Add(type.FullName, id);
                    exceptionTypes.Add(id, type);
                }
                else
                {
                    ReadTypeDefinition(type);
                }
            }
        }

        #endregion

        #region Ids

        /// <summary>
        /// The base version records the id for the object only; the type argument is not used here.
        /// </summary>
        protected virtual void AddObjectIdToLookup(int id, object obj, Type type)
        {
            objectIds[obj] = id;
        }

        /// <summary>
        /// Returns null here, so ReadObject falls back to CreateObject unless a subclass finds the
        /// object.
        /// </summary>
        protected virtual object LookupObject(int id, Type type)
        {
            return null;
        }

        /// <summary>
        /// Fixed wire size per type. Primitives take their width and DateTime its 8-byte tick
        /// count. ZALNERO types take 4, and other types with a serializer take its size. Strings
        /// and remaining objects take VariableDataLength, and by-ref types take their element's
        /// size.
        /// </summary>
        protected int GetTypeSize(Type type)
        {
            if (type == typeof(void))
                return 0;

            if (type.IsByRef)
                return GetTypeSize(type.GetElementType());

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                    return 1;
                case TypeCode.Char:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    return 2;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Single:
                    return 4;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Double:
                    return 8;
                case TypeCode.Decimal:
                    return 16;
                case TypeCode.Object:
                    // Types from ZALNERO namespaces travel as 4-byte object ids.
                    if (type.Namespace.StartsWith("ZALNERO."))
                        return 4;
                    if (SerializationFactory.HasSerializer(type))
                        return SerializationFactory.GetSerializer(type).Size;
                    return VariableDataLength;
                case TypeCode.String:
                    return VariableDataLength;
                case TypeCode.DateTime:
                    return 8;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        #region IO


        /// <summary>
        /// Fills obj from the reader in the layout WriteValue produced. void and object read
        /// nothing and yield null.
        /// </summary>
        protected void ReadValue(ref object obj, Type type, BinaryReader reader)
        {
            if (type == typeof(void) || type == typeof(object))
            {
                obj = null;
                return;
            }

            // Enums are read as their underlying integer and converted back. For example, an Int32
            // value 3 becomes the string "3", and Enum.Parse maps it to the member with that
            // value.
            if (type.IsEnum)
            {
                var underlyingType = Enum.GetUnderlyingType(type);
                ReadValue(ref obj, underlyingType, reader);
                obj = Enum.Parse(type, obj.ToString(), false);
                return;
            }

            // Primitives use BinaryReader's native formats, and strings are length-prefixed as
            // BinaryWriter writes them.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    obj = reader.ReadBoolean();
                    break;
                case TypeCode.Byte:
                    obj = reader.ReadByte();
                    break;
                case TypeCode.SByte:
                    obj = reader.ReadSByte();
                    break;
                case TypeCode.Char:
                    obj = reader.ReadChar();
                    break;
                case TypeCode.Int16:
                    obj = reader.ReadInt16();
                    break;
                case TypeCode.UInt16:
                    obj = reader.ReadUInt16();
                    break;
                case TypeCode.Int32:
                    obj = reader.ReadInt32();
                    break;
                case TypeCode.UInt32:
                    obj = reader.ReadUInt32();
                    break;
                case TypeCode.Single:
                    obj = reader.ReadSingle();
                    break;
                case TypeCode.Int64:
                    obj = reader.ReadInt64();
                    break;
                case TypeCode.UInt64:
                    obj = reader.ReadUInt64();
                    break;
                case TypeCode.Double:
                    obj = reader.ReadDouble();
                    break;
                case TypeCode.Decimal:
                    obj = reader.ReadDecimal();
                    break;
                case TypeCode.String:
                    obj = reader.ReadString();
                    break;
                case TypeCode.Object:
                    ReadObject(ref obj, type, reader);
                    break;
                case TypeCode.DateTime:
                    // The writing side passes DateTime.Ticks, so the value is rebuilt from an
                    // Int64 tick count.
                    obj = new DateTime(reader.ReadInt64());
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Writes value in the format ReadValue expects for type. A null type stands for an
        /// unresolved generic parameter and is sent as an object id.
        /// </summary>
        protected void WriteValue(Type type, object value, BinaryWriter writer)
        {
            if (type == typeof(void))
                return;

            if (type == null)
            {
                WriteObject(null, value, writer);
                return;
            }

            // A null of any type other than string goes through WriteObject with no type, which
            // writes object id 0.
            if (value == null)
            {
                // A null string goes as an empty one, as the reader expects a length-prefixed string.
                if (Type.GetTypeCode(type) == TypeCode.String)
                    writer.Write("");
                else
                    WriteObject(null, null, writer);
                return;
            }

            // Enums land in the case of their underlying type, since Type.GetTypeCode reports that
            // type for them.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    writer.Write((bool)value);
                    break;
                case TypeCode.Byte:
                    writer.Write((byte)value);
                    break;
                case TypeCode.SByte:
                    writer.Write((sbyte)value);
                    break;
                case TypeCode.Char:
                    writer.Write((char)value);
                    break;
                case TypeCode.Int16:
                    writer.Write((short)value);
                    break;
                case TypeCode.UInt16:
                    writer.Write((ushort)value);
                    break;
                case TypeCode.Int32:
                    writer.Write((int)value);
                    break;
                case TypeCode.UInt32:
                    writer.Write((uint)value);
                    break;
                case TypeCode.Single:
                    writer.Write((float)value);
                    break;
                case TypeCode.Int64:
                    writer.Write((long)value);
                    break;
                case TypeCode.UInt64:
                    writer.Write((ulong)value);
                    break;
                case TypeCode.Double:
                    writer.Write((double)value);
                    break;
                case TypeCode.Decimal:
                    writer.Write((decimal)value);
                    break;
                case TypeCode.String:
                    writer.Write((string)value);
                    break;
                case TypeCode.Object:
                    WriteObject(type, value, writer);
                    break;
                case TypeCode.DateTime:
                    WriteObject(type, ((DateTime)value).Ticks, writer);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds the name used as key in typeIds and typeSizes. Null gives "T", the name
        /// registered for generic parameters. A generic type becomes its namespace, its name
        /// without a "`1" suffix, and its argument names separated by spaces in angle brackets,
        /// e.g. IList&lt;int&gt; gives System.Collections.Generic.IList&lt;System.Int32&gt;. Other
        /// types use FullName, or Name when FullName is null.
        /// </summary>
        protected static string GetName(Type type)
        {
            if (type == null)
                return "T";

            if (type.IsGenericType)
            {
                string typeName;
                if (TypeNameCache.TryGetValue(type, out typeName))
                    return typeName;

                var builder = new StringBuilder();

                builder.Append(type.Namespace);
                builder.Append(".");
                builder.Append(type.Name.Replace("`1", ""));
                builder.Append("<");
                foreach (Type parameter in type.GetGenericArguments())
                {
                    builder.Append(GetName(parameter));
                    builder.Append(" ");
                }
                // Drops the trailing space after the last argument.
                builder.Remove(builder.Length - 1, 1);
                builder.Append(">");

                typeName = builder.ToString();
                TypeNameCache.Add(type, typeName);
                return typeName;
            }

            return type.FullName ?? type.Name;
        }

        #endregion

        #region Values

        /// <summary>
        /// Serializes the return data into a 30-byte buffer starting at parameters.Position, then
        /// copies the whole buffer back into parameters. A MemoryStream over a fixed array cannot
        /// grow, so the data must fit; AddMethod picks SimpleMethodCall only when the return size
        /// is at most 29, leaving one byte for the leading flag.
        /// </summary>
        protected void WriteReturnValues(int methodId, object[] values, object returnValue,
            ref Parameters parameters)
        {
            var buffer = new byte[30];

            var outputStream = new MemoryStream(buffer) { Position = parameters.Position };
            
            WriteReturnValues(methodId, values, returnValue, outputStream);

            parameters.CopyFrom(buffer, 0);
            
            outputStream.Close();
        }

        /// <summary>
        /// Looks up which parameters travel back, turning 0 ids into null so they are skipped, and
        /// the return type, then writes them.
        /// </summary>
        protected void WriteReturnValues(int methodId, object[] values, object returnValue,
            Stream outputStream)
        {
            IEnumerable<Type> types = methodTypes[methodId | ReturnParametersMask].Select(
                typeId => (typeId == 0 ? null : usedTypes[typeId]));

            WriteReturnValues(values, types, returnValue, usedTypes[methodReturnType[methodId]], outputStream);
        }
        /// <summary>
        /// Same fixed 30-byte path as the overload above, for callers that supply the types
        /// directly.
        /// </summary>
        protected void WriteReturnValues(object[] values, IEnumerable<Type> types, object returnValue, 
            Type returnType, ref Parameters parameters)
        {
            var buffer = new byte[30];

            var outputStream = new MemoryStream(buffer) { Position = parameters.Position };

            WriteReturnValues(values, types, returnValue, returnType, outputStream);

            parameters.CopyFrom(buffer, 0);

            outputStream.Close();
        }

        /// <summary>
        /// Layout: a zero byte meaning no exception, then each returned parameter in parameter
        /// order, then the return value. values is indexed by parameter position, so skipped
        /// entries still advance i.
        /// </summary>
        protected void WriteReturnValues(object[] values, IEnumerable<Type> types, object returnValue,
            Type returnType, Stream outputStream)
        {
            var writer = new BinaryWriter(outputStream);

            writer.Write((byte)0);
            
            int i = 0;
            foreach (Type type in types)
            {
                if (type != null)
                    WriteValue(type, values[i], writer);
                i++;
            }

            WriteValue(returnType, returnValue, writer);
        }

        /// <summary>
        /// Reads from a stream over parameters.Parameters8, the inline data of the reply.
        /// </summary>
        protected T ReadReturnValues<T>(int methodId, object[] objects, ref Parameters parameters)
        {
            var memoryStream = new MemoryStream(parameters.Parameters8);
            var reader = new BinaryReader(memoryStream);

            return ReadReturnValues<T>(methodId, objects, reader);
        }

        /// <summary>
        /// Reverse of WriteReturnValues. After a zero flag byte it fills the positions of objects
        /// whose return-type id is nonzero, then reads the return value as T. A nonzero flag means
        /// the call failed: an Int32 exception id and one more byte follow, and the method always
        /// throws.
        /// </summary>
        protected T ReadReturnValues<T>(int methodId, object[] objects, BinaryReader reader)
        {
            byte isException = reader.ReadByte();

            if (isException == 0)
            {
                IList<int> typeIds = methodTypes[methodId | ReturnParametersMask];
                for (int i = 0; i < typeIds.Count; i++)
                {
                    int typeId = typeIds[i];
                    if (typeId == 0)
                        continue;
                    Type type = usedTypes[typeId];
                    ReadValue(ref objects[i], type, reader);
                }

                object returnValue = default(T);
                ReadValue(ref returnValue, typeof(T), reader);
                return (T)returnValue;
            }

            int exceptionId = reader.ReadInt32();
            byte moreData = reader.ReadByte();

            string message = "";

            // When this byte is 0, the message text is fetched with a separate
            // GetExceptionParameters command and read from the returned stream as text, and
            // bulkcount is incremented. Otherwise the message stays empty.
            if (moreData == 0)
            {
                var parameters = new Parameters();
                var outputStream = new MemoryStream();
                remoteControl.Communication.SendCommand((ushort)Command.GetExceptionParameters, ref parameters, outputStream);
                bulkcount++;
                outputStream.Position = 0;

                var exceptionReader = new StreamReader(outputStream);
                message = exceptionReader.ReadToEnd();
            }

            Exception exception = CreateException(message, exceptionId);
            
            throw exception;
        }

        /// <summary>
        /// Builds a local exception of the type registered under exceptionId. It tries a message
        /// constructor, then a parameterless one, then a plain Exception that names the type and
        /// the missing constructor.
        /// </summary>
        private Exception CreateException(string message, int exceptionId)
        {
            try
            {
                // Id 1 is the plain Exception registered in Initialize. The text before the first
                // colon is taken as a type name and searched in every loaded assembly, e.g.
                // "System.InvalidOperationException: busy" yields that type if found. If no
                // assembly has it, the code falls through to the registered type.
                if (exceptionId == 1)
                {
                    string exceptionName = message.Split(':').FirstOrDefault();
                    Type exceptionType = AppDomain.CurrentDomain.GetAssemblies().Select(
                        assembly => assembly.GetType(exceptionName, false)).FirstOrDefault(
                        foundType => foundType != null);

                    if (exceptionType != null)
                    {
                        ConstructorInfo constructorWithMessage = exceptionType.GetConstructor(new[] { typeof(string) });
                        return (Exception)constructorWithMessage.Invoke(new object[] { message });
                    }
                }

                ConstructorInfo constructor = exceptionTypes[exceptionId].GetConstructor(new[] { typeof(string) });
                return (Exception)constructor.Invoke(new object[] { message });
            }
            catch (Exception)
            {
                try
                {
                    return (Exception)Activator.CreateInstance(exceptionTypes[exceptionId]);
                }
                catch (Exception)
                {
                    return new Exception(
                        "Exception: " + exceptionTypes[exceptionId].FullName + " does not have a constructor that with a string or no parameters: " +
                        message);
                }
            }
        }

        /// <summary>
        /// Reads all input parameters of a method in declaration order, using the type ids stored
        /// under the plain method id.
        /// </summary>
        protected object[] ReadInputValues(Stream input, int methodId)
        {
            return ReadInputValues(input, methodTypes[methodId].Select(typeId => usedTypes[typeId]).ToArray());
        }

        /// <summary>
        /// The parameter shadows the usedTypes field. Each value is read in array order into the
        /// same position.
        /// </summary>
        protected object[] ReadInputValues(Stream input, Type[] usedTypes)
        {
            var values = new object[usedTypes.Length];
            var reader = new BinaryReader(input);

            int i = 0;
            foreach (Type type in usedTypes)
                ReadValue(ref values[i++], type, reader);

            return values;
        }

        /// <summary>
        /// Returns null in this class; ReadObject still records the id with whatever comes back.
        /// </summary>
        protected virtual object CreateObject(int objId, Type type)
        {
            return null;
        }

        /// <summary>
        /// Returns -1 in this class, which WriteObject sends as the delegate's object id.
        /// </summary>
        protected virtual int AddDelegate(Delegate delegatePar)
        {
            return -1;
        }

        /// <summary>
        /// Decodes a TypeCode.Object value, checking in a fixed order. Generic IEnumerable, IList
        /// and arrays come first as length-prefixed arrays, then Stream, delegates, types with a
        /// serializer, by-ref wrappers and structs. Any other reference is read last as an Int32
        /// object id.
        /// </summary>
        private void ReadObject(ref object obj, Type type, BinaryReader reader)
        {
            string name = type.FullName;

            // Both generic collection interfaces arrive as a plain array of their element type,
            // which satisfies either interface.
            if (name.StartsWith("System.Collections.Generic.IEnumerable"))
            {
                ReadArray(ref obj, type.GetGenericArguments()[0], reader);
                return;
            }

            if (name.StartsWith("System.Collections.Generic.IList"))
            {
                ReadArray(ref obj, type.GetGenericArguments()[0], reader);
                return;
            }

            if (type.IsArray)
            {
                // An array's element type is taken from the IList<T> it implements, e.g. int[]
                // gives Int32.
                Type elementType = (from type2 in type.GetInterfaces()
                                    where type2.Name.StartsWith("IList`")
                                    select type2.GetGenericArguments()[0]).FirstOrDefault();
                ReadArray(ref obj, elementType, reader);
                return;
            }

            if (type == typeof(Stream))
            {
                // The server wraps the incoming data in a new RemoteStream. The client instead
                // passes the Stream already in obj to RemoteStream.ReadObject.
                if (isServer)
                    obj = new RemoteStream(reader);
                else
                    RemoteStream.ReadObject((Stream)obj, reader);
                return;
            }

            if (GetRootType(type) == typeof(Delegate))
            {
                // A delegate arrives as its delegate type id and a remote object id. A known
                // object id returns the cached delegate. Otherwise remoteControl builds a handler,
                // which is recorded in both lookup tables.
                int typeId = reader.ReadInt32();
                int objId = reader.ReadInt32();

                if (delegateLookup.ContainsKey(objId))
                {
                    obj = delegateLookup[objId];
                    return;
                }
                
                obj = remoteControl.CreateEventHandler(objId, typeId, usedTypes[typeId]);
                delegateLookup.Add(objId, (Delegate)obj);
                delegateCheck.Add((Delegate)obj, objId);

                return;
            }

            if (SerializationFactory.HasSerializer(type))
            {
                ISerializer serializer = SerializationFactory.GetSerializer(type);
                obj = serializer.ReadObject(reader);
                return;
            }

            if (type.IsByRef)
            {
                ReadValue(ref obj, type.GetElementType(), reader);
                return;
            }

            // Value types that are not enums and have no serializer are copied as raw marshalled
            // bytes of the registered size.
            if (type.IsValueType)
            {
                ReadStruct(ref obj, type, reader);
                return;
            }

            // Object id 0 stands for null. Other ids are resolved through LookupObject and,
            // failing that, created and recorded.
            int objectId = reader.ReadInt32();

            if (objectId == 0)
            {
                obj = null;
                return;
            }

            obj = LookupObject(objectId, type);
            if (obj == null)
            {
                obj = CreateObject(objectId, type);
                AddObjectIdToLookup(objectId, obj, type);
            }
        }

        /// <summary>
        /// Reads exactly the registered number of bytes, copies them to unmanaged memory and
        /// marshals them into a new boxed instance of type. The size comes from Marshal.SizeOf in
        /// AddStruct, so both ends need the same layout.
        /// </summary>
        private void ReadStruct(ref object obj, Type type, BinaryReader reader)
        {
            int length = typeSizes[GetName(type)];
            byte[] bytes = reader.ReadBytes(length);
            IntPtr ptr = Marshal.AllocHGlobal(length);
            Marshal.Copy(bytes, 0, ptr, length);
            obj = Marshal.PtrToStructure(ptr, type);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Reads an Int32 length and creates the array even when it is empty. Enum elements are
        /// handled as their underlying type.
        /// </summary>
        private void ReadArray(ref object obj, Type elementType, BinaryReader reader)
        {
            int length = reader.ReadInt32();
            var array = Array.CreateInstance(elementType, length);
            obj = array;

            if (length == 0)
                return;

            if (elementType.IsEnum)
                elementType = Enum.GetUnderlyingType(elementType);

            // Primitive elements are block-copied from the MemoryStream's buffer into the array at
            // the address GetPointer returns, and the stream position then skips past them; e.g. 3
            // Int32 elements move 12 bytes. This path needs the reader's base stream to be a
            // MemoryStream.
            if (IsAtomType(elementType))
            {
                IntPtr arrayStart = GetPointer(array, elementType);
                var stream = reader.BaseStream as MemoryStream;

                int atomLength = length * GetTypeSize(elementType);
                Marshal.Copy(stream.GetBuffer(), (int)stream.Position, arrayStart, atomLength);
                stream.Position += atomLength;
                return;
            }

            // Other elements are read one by one through ReadValue.
            var list = (IList)array;

            for (int i = 0; i < length; i++)
            {
                object value = null;
                ReadValue(ref value, elementType, reader);
                list[i] = value;
            }
        }

        /// <summary>
        /// Mirror of ReadArray: an Int32 length, then either one raw block of primitive bytes or
        /// each element through WriteValue.
        /// </summary>
        private void WriteArray(BinaryWriter writer, Type elementType, Array collection)
        {
            int length = collection.Length;
            writer.Write(length);

            if (length == 0)
                return;

            if (elementType.IsEnum)
                elementType = Enum.GetUnderlyingType(elementType);

            if (IsAtomType(elementType))
            {
                IntPtr arrayStart = GetPointer(collection, elementType);
                int atomLength = length * GetTypeSize(elementType);
                var bytes = new byte[atomLength];
                Marshal.Copy(arrayStart, bytes, 0, atomLength);
                writer.Write(bytes);

                return;
            }

            foreach (object value in collection)
                WriteValue(elementType, value, writer);
        }

        /// <summary>
        /// True for the fixed-width primitives, including Boolean, Char and Decimal. Object,
        /// DBNull, DateTime, String and Empty need handling per element.
        /// </summary>
        private static bool IsAtomType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Empty:
                case TypeCode.Object:
                case TypeCode.DBNull:
                case TypeCode.DateTime:
                case TypeCode.String:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Encodes a TypeCode.Object value in the same branch order ReadObject decodes it. With a
        /// null type, used for unresolved generic parameters and null values, only an object id is
        /// written.
        /// </summary>
        private void WriteObject(Type type, object value, BinaryWriter writer)
        {
            string name = GetName(type);

            if (type == null)
            {
                int objId = 0;

                // A first-seen object takes currentObjectId and the counter moves on, e.g. the
                // first object sent gets 2 and the next 3. null stays 0.
                if (value != null && !objectIds.TryGetValue(value, out objId))
                {
                    objId = currentObjectId;
                    AddObjectIdToLookup(currentObjectId++, value, null);
                }

                writer.Write(objId);
                return;
            }

            if (name.StartsWith("System.Collections.Generic.IEnumerable"))
            {
                // The element type id sits in the upper 16 bits of the collection's type id, put
                // there by AddValueType; e.g. 0x00090069 >> 16 gives 9, which is Int32.
                int elementTypeId = (typeIds[name] >> 16);
                Type elementType = usedTypes[elementTypeId];

                var enumerable = (IEnumerable)value;
                // The sequence is enumerated twice, once to count and once to write.
                int count = enumerable.Cast<object>().Count();
                writer.Write(count);
                foreach (object val in enumerable)
                    WriteValue(elementType, val, writer);

                return;
            }

            if (name.StartsWith("System.Collections.Generic.IList"))
            {
                int elementTypeId = (typeIds[name] >> 16);
                Type elementType = usedTypes[elementTypeId];

                var list = (IList)value;
                writer.Write(list.Count);
                foreach (object val in list)
                    WriteValue(elementType, val, writer);

                return;
            }

            if (type.IsArray)
            {
                int elementTypeId = (typeIds[name] >> 16);
                Type elementType = usedTypes[elementTypeId];

                var array = (Array)value;

                WriteArray(writer, elementType, array);
                return;
            }

            if (type == typeof(Stream))
            {
                // The server writes its RemoteStream, and the client writes the caller's Stream
                // through the static helper.
                if (isServer)
                    ((RemoteStream)value).WriteObject(writer);
                else
                    RemoteStream.WriteObject((Stream)value, writer);

                return;
            }

            if (GetRootType(type) == typeof(Delegate))
            {
                // A delegate goes out as its registered type id plus the id AddDelegate returns.
                int delegateTypeId = typeIds[type.FullName];
                writer.Write(delegateTypeId);
                writer.Write(AddDelegate((Delegate)value));

                return;
            }

            if (SerializationFactory.HasSerializer(type))
            {
                ISerializer serializer = SerializationFactory.GetSerializer(type);
                serializer.WriteObject(writer, value);
                return;
            }

            if (type.IsByRef)
            {
                WriteValue(type.GetElementType(), value, writer);
                return;
            }

            if (type.IsValueType)
            {
                WriteStruct(type, value, writer);
                return;
            }

            int objectId = 0;

            if (value != null && !objectIds.TryGetValue(value, out objectId))
            {
                objectId = currentObjectId;
                AddObjectIdToLookup(currentObjectId++, value, type);
            }

            writer.Write(objectId);
        }

        /// <summary>
        /// Marshals value into unmanaged memory of the registered size and writes those bytes;
        /// ReadStruct reverses this.
        /// </summary>
        private void WriteStruct(Type type, object value, BinaryWriter writer)
        {
            string name = GetName(type);
            int length = typeSizes[name];
            var bytes = new byte[length];
            IntPtr ptr = Marshal.AllocHGlobal(length);
            Marshal.StructureToPtr(value, ptr, false);
            Marshal.Copy(ptr, bytes, 0, length);
            Marshal.FreeHGlobal(ptr);
            writer.Write(bytes);
        }
        #endregion

        /// <summary>
        /// Writes one section, such as Types with attribute nextTypeId and one Type child per
        /// entry, sorted by id.
        /// </summary>
        private void AddDictionary(XmlElement parent, Dictionary<string, int> dictionary, string name, int nextId)
        {
            XmlElement dictionaryElement = XmlTools.XmlHelper.AddElement(parent, name + "s");
            XmlTools.XmlHelper.AddAttribute(dictionaryElement, "next" + name + "Id", XmlConvert.ToString(nextId));

            foreach (KeyValuePair<string, int> pair in dictionary.OrderBy(pair => pair.Value))
            {
                XmlElement element = XmlTools.XmlHelper.AddElement(dictionaryElement, name);
                XmlTools.XmlHelper.AddAttribute(element, "name", pair.Key);
                XmlTools.XmlHelper.AddAttribute(element, "id", XmlConvert.ToString(pair.Value));
            }
        }

        /// <summary>
        /// Registers a type under a known or counter id. Dictionary.Add throws if the name or id is
        /// already present; ReadTypeDefinition checks typeIds before reaching it.
        /// </summary>
        private void AddType(Type type, string name, int size)
        {
            int typeId = GetTypeId(name);
            typeIds.Add(name, typeId);
            usedTypes.Add(typeId, type);
            typeSizes.Add(name, size);
        }

        /// <summary>
        /// Variant with a precomputed id, used when the id carries an element type in its upper
        /// bits.
        /// </summary>
        private void AddType(Type type, string name, int size, int id)
        {
            typeIds.Add(name, id);
            usedTypes.Add(id, type);
            typeSizes.Add(name, size);
        }

        /// <summary>
        /// Standard types bypass both the counters and the known ids.
        /// </summary>
        private void AddStandardType(Type type)
        {
            int standardId = (int)Type.GetTypeCode(type);
            string name = type.FullName;
            typeIds.Add(name, standardId);
            usedTypes.Add(standardId, type);
            typeSizes.Add(name, GetTypeSize(type));
        }

        /// <summary>
        /// Registers a type and, recursively, everything it references. Names already in typeIds
        /// stop the recursion, and interfaces and delegates are registered before their members are
        /// read, so a type that refers to itself ends. System types go to ReadSystemTypeDefinition
        /// and other value types become structs or 4-byte enums. Interfaces get their methods read,
        /// delegates get parameter tables, and arrays get their element type. Exceptions and other
        /// classes stay unregistered.
        /// </summary>
        private void ReadTypeDefinition(Type interfaceType)
        {
            string typeName = GetName(interfaceType);

            if (typeIds.ContainsKey(typeName))
                return;

            // A null type is a generic parameter left open by GetParameterTypes or GetReturnType.
            // It is registered once as "T" with 4 bytes.
            if (interfaceType == null)
            {
                AddType(interfaceType, "T", 4);
                return;
            }

            string intfName = interfaceType.FullName;
            // FullName is null for, among others, generic parameter types, so such types are
            // registered under their short name.
            if (intfName == null)
            {
                AddType(interfaceType, interfaceType.Name, 4);
                return;
            }

            if (intfName.StartsWith("System."))
            {
                ReadSystemTypeDefinition(interfaceType, typeName);
                return;
            }

            if (interfaceType.IsValueType)
            {
                AddValueType(interfaceType, typeName);
                return;
            }

            if (!interfaceType.IsInterface)
            {
                Type rootType = GetRootType(interfaceType);

                // A delegate's size and parameter list cover its Invoke method's generic arguments
                // followed by its parameters, keyed by a delegate id drawn from the known ids or
                // the counter.
                if (rootType == typeof(Delegate))
                {
                    AddRefType(interfaceType, typeName);
                    int delegateId = GetDelegateId(intfName);
                    delegateIds.Add(intfName, delegateId);
                    MethodInfo info = interfaceType.GetMethod("Invoke");

                    ReadTypeDefinition(GetReturnType(info));

                    int size = 0;
                    var parameters = new List<int>();

                    foreach (Type parameter in info.GetGenericArguments())
                    {
                        ReadTypeDefinition(parameter);
                        size += typeSizes[parameter.FullName];
                        parameters.Add(typeIds[parameter.FullName]);
                    }

                    foreach (Type parameter in GetParameterTypes(info))
                    {
                        ReadTypeDefinition(parameter);
                        size += typeSizes[GetName(parameter)];
                        parameters.Add(typeIds[GetName(parameter)]);
                    }
                    
                    delegateParameterSize[delegateId] = size;
                    delegateParameterTypes[delegateId] = parameters;

                    return;
                }

                if (rootType == typeof(Exception))
                    return;

                if (interfaceType.IsArray)
                {
                    Type elementType = (from type2 in interfaceType.GetInterfaces()
                                        where type2.Name.StartsWith("IList`")
                                        select type2.GetGenericArguments()[0]).FirstOrDefault();
                    ReadTypeDefinition(elementType);
                    AddValueType(interfaceType, elementType, typeName);
                    return;
                }
                
                return;
            }

            AddRefType(interfaceType, typeName);
            ReadInterface(interfaceType, typeName);
        }

        /// <summary>
        /// Parent interfaces are read first, so their types and methods are registered before this
        /// interface's. Each method is added as name + "." + method name after its return,
        /// generic-argument and parameter types, since AddMethod looks their sizes and ids up by
        /// name.
        /// </summary>
        private void ReadInterface(Type interfaceType, string name)
        {
            foreach (Type parentInterface in interfaceType.GetInterfaces())
                ReadTypeDefinition(parentInterface);

            foreach (MethodInfo methodInfo in interfaceType.GetMethods())
            {
                ReadTypeDefinition(GetReturnType(methodInfo));
                foreach (Type type in methodInfo.GetGenericArguments())
                    ReadTypeDefinition(type);

                foreach (Type parameter in GetParameterTypes(methodInfo))
                    ReadTypeDefinition(parameter);

                ReadTypeDefinition(GetReturnType(methodInfo));
                AddMethod(name + "." + methodInfo.Name, methodInfo);
            }

            foreach (Type parentInterface in interfaceType.GetInterfaces())
                ReadTypeDefinition(parentInterface);
        }

        /// <summary>
        /// Handles types whose full name starts with "System.". Primitives return at once, since
        /// Initialize registered them. Strings, streams, generic collections, arrays and XML nodes
        /// are variable-size; DateTime takes 8 bytes, Version and Guid 16, Type and object 4.
        /// Anything unmatched throws NotSupportedException carrying the type name.
        /// </summary>
        private void ReadSystemTypeDefinition(Type interfaceType, string name)
        {
            switch (Type.GetTypeCode(interfaceType))
            {
                case TypeCode.Boolean:
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return;
                case TypeCode.String:
                    AddValueType(interfaceType, null, name);
                    return;
                case TypeCode.DateTime:
                    AddType(interfaceType, interfaceType.FullName, 8);
                    return;
                default:
                    throw new NotSupportedException();
                case TypeCode.Object:
                    if (interfaceType == typeof(void))
                        return;

                    // A ref parameter such as ref int is registered as System.Int32& with the
                    // element's size and the element id in its upper bits.
                    if (interfaceType.IsByRef)
                    {
                        Type elementType = interfaceType.GetElementType();
                        ReadTypeDefinition(elementType);
                        AddReferenceParameterType(interfaceType, elementType, name);
                        return;
                    }

                    if (interfaceType == typeof (Type))
                    {
                        AddRefType(interfaceType, name);
                        return;
                    }

                    if (interfaceType == typeof (Stream))
                    {
                        AddValueType(interfaceType, null, name);
                        return;
                    }

                    if (interfaceType == typeof (Version))
                    {
                        AddType(interfaceType, interfaceType.FullName, 16);
                        return;
                    }

                    if (interfaceType == typeof (Guid))
                    {
                        AddType(interfaceType, interfaceType.FullName, 16);
                        return;
                    }

                    // KeyValuePair itself gets no id; only its key and value types are registered.
                    if (interfaceType.FullName.StartsWith("System.Collections.Generic.KeyValuePair"))
                    {
                        Type keyType = interfaceType.GetGenericArguments()[0];
                        ReadTypeDefinition(keyType);

                        Type valueType = interfaceType.GetGenericArguments()[1];
                        ReadTypeDefinition(valueType);
                        return;
                    }

                    if (interfaceType.FullName.StartsWith("System.Collections.Generic.IEnumerable"))
                    {
                        Type elementType = interfaceType.GetGenericArguments()[0];
                        ReadTypeDefinition(elementType);
                        AddValueType(interfaceType, elementType, name);
                        return;
                    }

                    if (interfaceType.FullName.StartsWith("System.Collections.Generic.IList"))
                    {
                        if (interfaceType.GetGenericArguments().Length != 1)
                            throw new NotSupportedException();
                        Type elementType = interfaceType.GetGenericArguments()[0];
                        ReadTypeDefinition(elementType);
                        AddValueType(interfaceType, elementType, name);
                        return;
                    }

                    if (interfaceType.IsArray)
                    {
                        Type elementType = (from type in interfaceType.GetInterfaces()
                                            where type.Name.StartsWith("IList`")
                                            select type.GetGenericArguments()[0]).FirstOrDefault();
                        ReadTypeDefinition(elementType);
                        AddValueType(interfaceType, elementType, name);
                        return;
                    }

                    if (interfaceType == typeof(Guid))
                    {
                        AddType(interfaceType, interfaceType.FullName, 16);
                        return;
                    }

                    if (interfaceType == typeof(XmlDocument))
                    {
                        AddValueType(interfaceType, null, name);
                        return;
                    }

                    if (interfaceType == typeof(XmlElement))
                    {
                        AddValueType(interfaceType, null, name);
                        return;
                    }

                    // The non-generic IEnumerable is skipped without an id.
                    if (interfaceType.FullName.StartsWith("System.Collections.IEnumerable"))
                        return;

                    // Other System interfaces only have their methods read. The interface name
                    // gets no id, so it is read again on each visit, while AddMethod ignores
                    // method names already present.
                    if (interfaceType.IsInterface)
                    {
                        ReadInterface(interfaceType, name);
                        return;
                    }

                    if (interfaceType == typeof(object))
                    {
                        AddType(interfaceType, interfaceType.FullName, 4);
                        return;
                    }

                    break;
            }

            throw new NotSupportedException(interfaceType.ToString());
        }

        /// <summary>
        /// Walks BaseType up to the class just below object, e.g. EventHandler gives Delegate and
        /// ArgumentNullException gives Exception. Types with no base type, such as object and
        /// interfaces, return themselves.
        /// </summary>
        private static Type GetRootType(Type type)
        {
            Type rootType = type;

            while (rootType.BaseType != typeof(object))
            {
                if (rootType.BaseType == null)
                    return rootType;

                rootType = rootType.BaseType;
            }

            return rootType;
        }

        /// <summary>
        /// Enums are sent as 4 bytes, and other structs take their marshalled size.
        /// </summary>
        private void AddValueType(Type valueType, string name)
        {
            if (valueType.IsEnum)
            {
                AddType(valueType, name, 4);
                return;
            }

            AddStruct(valueType, name);
        }

        private void AddRefType(Type type, string name)
        {
            AddType(type, name, 4);
        }

        /// <summary>
        /// An id that fits in 16 bits gets the element type id in its upper half, e.g. id 110 for
        /// System.Int32&amp; becomes 110 | 9 &lt;&lt; 16. A known id already above 16 bits is kept
        /// as loaded. The size is the element's.
        /// </summary>
        private void AddReferenceParameterType(Type type, Type elementType, string name)
        {
            int typeId = GetTypeId(name);

            if ((typeId & ~0xFFFF) == 0)
            {
                if (elementType != null)
                    typeId |= typeIds[GetName(elementType)] << 16;
            }

            string elementName = GetName(elementType);
            AddType(type, name, typeSizes[elementName], typeId);
        }

        /// <summary>
        /// Same id scheme for variable-size types. A null element type, as for string, Stream or
        /// XmlDocument, leaves the upper bits zero.
        /// </summary>
        private void AddValueType(Type type, Type elementType, string name)
        {
            int typeId = GetTypeId(name);

            if ((typeId & ~0xFFFF) == 0)
            {
                if (elementType != null)
                    typeId |= typeIds[GetName(elementType)] << 16;
            }

            AddType(type, name, VariableDataLength, typeId);
        }

        private void AddStruct(Type type, string name)
        {
            int length = Marshal.SizeOf(type);
            AddType(type, name, length);
        }

        /// <summary>
        /// Registers one interface method under a name extended with its parameter type names, so
        /// overloads get separate ids, e.g. "Ns.IFoo.Set Int32 String". It records all parameter
        /// type ids, which parameters come back (Stream and by-ref), the return type id and the
        /// transfer Command.
        /// </summary>
        private void AddMethod(string methodName, MethodInfo methodInfo)
        {
            string name = GetName(GetReturnType(methodInfo));

            int returnSize = typeSizes[name];
            var parameters = new List<int>();

            // The sent size starts at 12 bytes plus 4 per generic argument, then adds each
            // parameter's registered size.
            int parametersSize = 12;
            if (methodInfo.IsGenericMethod)
                parametersSize += methodInfo.GetGenericArguments().Length * 4;

            IList<Type> parameterTypes = GetParameterTypes(methodInfo);
            foreach (Type paramType in parameterTypes)
            {
                string paramName = GetName(paramType);
                parametersSize += typeSizes[paramName];

                if (paramType == typeof(Stream) || paramType.IsByRef)
                    parameters.Add(typeIds[paramName]);
                else
                    parameters.Add(0);
            }

            var originalTypes = new int[parameterTypes.Count];
            int kvi = 0;
            foreach (Type paramType in parameterTypes)
            {
                string paramName = GetName(paramType);
                originalTypes[kvi++] = typeIds[paramName];

                // Stream and by-ref parameters also count toward the reply, since their values are
                // written back after the call.
                if (paramType == typeof(Stream) || paramType.IsByRef)
                    returnSize += GetTypeSize(paramType);

                methodName += " " + paramType.Name;
            }
           
            // A name already present was registered on an earlier visit, so no new id is spent.
            if (methodIds.ContainsKey(methodName))
                return;

            int methodId = GetMethodId(methodName);

            methodReturnType.Add(methodId, typeIds[name]);
            methodTypes.Add(methodId, originalTypes);
            methodTypes.Add(methodId | ReturnParametersMask, parameters);
            methodIds.Add(methodName, methodId);

            // The 30-byte limit matches the buffer in WriteReturnValues, where the exception flag
            // takes one byte and leaves 29 for return data. For example, Set(int, string) needs 12
            // + 4 + 64 = 80 input bytes and returns void, so it gets SetDataMethodCall.
            if (parametersSize <= 30 && returnSize <= 29)
                methodCommand.Add(methodId, Command.SimpleMethodCall);
            else if (parametersSize > 30 && returnSize > 29)
                methodCommand.Add(methodId, Command.SetDataTwoStepMethodCall);
            else if (parametersSize > 30)
                methodCommand.Add(methodId, Command.SetDataMethodCall);
            else if (returnSize > 29)               
                methodCommand.Add(methodId, Command.GetDataMethodCall);
            
            methodDictionary.Add(methodId, methodInfo);
        }
        /// <summary>
        /// Known ids win. Names containing add_ get a fresh id with DelgateAddMask. Names
        /// containing remove_ reuse the matching add_ id with the add bit swapped for
        /// DelgateRemoveMask, e.g. 0x40000069 gives 0x20000069. That add_ name must already be in
        /// methodIds, or the lookup throws KeyNotFoundException.
        /// </summary>
        private int GetMethodId(string methodName)
        {
            if (knownMethodIds.ContainsKey(methodName))
                return knownMethodIds[methodName];

            if (methodName.Contains("add_"))
            {
                return (nextMethodId++) | DelgateAddMask;
            }

            if (methodName.Contains("remove_"))
            {
                int startIndex = methodName.IndexOf("remove_", StringComparison.InvariantCulture);
                string addMethodName = methodName.Substring(0, startIndex) + "add_" + 
                    methodName.Substring(startIndex + 7);

                return (methodIds[addMethodName] & ~DelgateAddMask) | DelgateRemoveMask;
            }

            return nextMethodId++;
        }

        /// <summary>
        /// Known ids take precedence; the counter advances only for names not loaded by
        /// LoadKnownIds. The delegate and exception helpers below follow the same rule.
        /// </summary>
        private int GetTypeId(string typeName)
        {
            if (!knownTypeIds.ContainsKey(typeName))
                return nextTypeId++;

            return knownTypeIds[typeName];
        }

        private int GetDelegateId(string delegateName)
        {
            if (!knownDelegateIds.ContainsKey(delegateName))
                return nextDelegateId++;

            return knownDelegateIds[delegateName];
        }

        private int GetExceptionId(string exceptionName)
        {
            if (!knownExceptionIds.ContainsKey(exceptionName))
                return nextExceptionId++;

            return knownExceptionIds[exceptionName];
        }

        #region Properties

        /// <summary>
        /// Caps value sizes at the smaller of the link's input and output data sizes.
        /// </summary>
        public virtual void Connected()
        {
            valueMaxSize = Math.Min(remoteControl.Communication.DataInSize,
                                    remoteControl.Communication.DataOutSize);

        }

        /// <summary>
        /// On Windows CE an open generic method reports a null return type, which
        /// ReadTypeDefinition registers as "T".
        /// </summary>
        public static Type GetReturnType(MethodInfo methodInfo)
        {
            if (IsWindowsCe && methodInfo.IsGenericMethodDefinition)
            {
                return null;
            }

            return methodInfo.ReturnType;
        }

        public static Type[] GetParameterTypes(MethodInfo methodInfo)
        {
            ParameterInfo[] parameterInfos;
            return GetParameterTypes(methodInfo, out parameterInfos);
        }

        /// <summary>
        /// On Windows CE an open generic method is closed over DynamicCommDefinition, its parameter
        /// types are read, and every occurrence of that placeholder is turned into null. Elsewhere
        /// the declared parameter types are returned in order. Out parameters throw
        /// NotSupportedException, while plain ref parameters pass through as by-ref types.
        /// </summary>
        public static Type[] GetParameterTypes(MethodInfo methodInfo, out ParameterInfo[] parameterInfos)
        {
            if (IsWindowsCe && methodInfo.IsGenericMethodDefinition)
            {
                var genericArguments = methodInfo.GetGenericArguments();
                for (int i = 0; i < genericArguments.Length; i++)
                    genericArguments[i] = typeof (DynamicCommDefinition);
                var newMethod = methodInfo.MakeGenericMethod(genericArguments);
                var paramTypes = GetParameterTypes(newMethod, out parameterInfos);
                for (int j = 0; j < paramTypes.Length; j++)
                    if (paramTypes[j] == typeof (DynamicCommDefinition))
                        paramTypes[j] = null;
                        
                return paramTypes;
            }

            parameterInfos = methodInfo.GetParameters();

            var parameterTypes = new Type[parameterInfos.Length];
            int i2 = 0;

            foreach (ParameterInfo parameterInfo in parameterInfos)
            {
                if ((parameterInfo.Attributes & ParameterAttributes.Out) == ParameterAttributes.Out)
                {
                    throw new NotSupportedException();
                }

                parameterTypes[i2++] = parameterInfo.ParameterType;
            }

            return parameterTypes;
        }

        #endregion
    }
}
