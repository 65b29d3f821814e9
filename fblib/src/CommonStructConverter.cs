/*
 * Converts between byte arrays and marshaled structs by pinning the managed array, so the
 * marshaler can read or write it in place. Byte_To_Struct expects at least Marshal.SizeOf(T)
 * bytes, and Struct_To_Byte returns an array of exactly that size.
 */
using System.Runtime.InteropServices;

namespace fblib
{
    class CommonStructConverter
    {
        public static T Byte_To_Struct<T>(byte[] bytes) where T : struct
        {
            GCHandle gcHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            T result = (T)Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(T));
            gcHandle.Free();
            return result;
        }

        public static byte[] Struct_To_Byte<T>(T str)
        {
            byte[] arrStr = new byte[Marshal.SizeOf(str)];
            GCHandle gcHandle = new GCHandle();
            try
            {
                gcHandle = GCHandle.Alloc(arrStr, GCHandleType.Pinned);
                // false because the freshly allocated buffer holds no earlier structure whose
                // fields would need releasing.
                Marshal.StructureToPtr(str, gcHandle.AddrOfPinnedObject(), false);
            }
            finally
            {
                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }
            }
            return arrStr;
        }
    }
}
