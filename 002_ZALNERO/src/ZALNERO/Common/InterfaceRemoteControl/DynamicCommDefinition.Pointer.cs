using System;
using System.Runtime.InteropServices;

namespace ZALNERO.Common.InterfaceRemoteControl
{
    public abstract partial class DynamicCommDefinition
    {
        /// <summary>
        /// The address of the first element of an array of atom values, for copying its bytes.
        /// </summary>
        private static IntPtr GetPointer(Array array, Type elementType)
        {
            return Marshal.UnsafeAddrOfPinnedArrayElement(array, 0);
        }
    }
}
