/*
 * Copies a struct's marshaled form into a new byte array and back, using the struct's declared
 * layout. The array must be non-empty and hold at least Marshal.SizeOf bytes of the type.
 */
using System;
using System.Runtime.InteropServices;

namespace JallaVio
{
    static class Convertion
    {
        public static unsafe Byte[] Struct2Bytes<T>(T obj)
        {
            int size = Marshal.SizeOf(obj);
            Byte[] bytes = new byte[size];

            fixed (Byte* p = &bytes[0])
            { Marshal.StructureToPtr(obj, (IntPtr)p, true); }

            return bytes;
        }

        public static unsafe T Bytes2Struct<T>(Byte[] bytes)
        {
            fixed (Byte* p = &bytes[0])
            {
                return (T)Marshal.PtrToStructure((IntPtr)p, typeof(T));
            }
        } 
    }
}
