/*
 * Provides the exception type raised for native error codes and the libWord helpers shared by the
 * wrappers: error descriptions, reference release, buffer freeing, array access and UTF-8 string
 * marshalling in both directions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valsatia.Word
{
    public class WordException : Exception
    {
        public WordException()
        {
        }

        public WordException(string message) : base(message)
        {
        }

        /// <summary>
        /// Internal, so code outside the assembly can only create the exception without an inner
        /// exception.
        /// </summary>
        internal WordException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal static class Utils
    {
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Word_FreeBuffer(IntPtr buffer);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr Word_GetErrorDescription(int errorNumber);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Word_UnRefObject(IntPtr instance);

        [DllImport("libWord", EntryPoint = "Word_ArrayCount", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long WordArrayCount(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr WordArrayElementAt(IntPtr instance, long index);

        internal static void StringToUtf8IntPtr(this IntPtr instance, string value, Action<IntPtr, IntPtr> setter)
        {
            // The terminator is appended before encoding, so native code receives a
            // null-terminated UTF-8 buffer; "é" becomes two bytes plus the zero.
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(value + "\0");
            IntPtr ptr = Marshal.AllocHGlobal(utf8Bytes.Length);
            try
            {
                Marshal.Copy(utf8Bytes, 0, ptr, utf8Bytes.Length);
                // The buffer is freed as soon as the setter returns, so the setter must not keep
                // the pointer.
                setter(instance, ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        internal static string IntPtrToStringUTF8(this IntPtr nativeString, int error)
        {
            // A zero pointer throws only when an error code is also set; a zero pointer with error
            // 0 falls through and yields an empty string.
            if (nativeString == IntPtr.Zero && error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Word_GetErrorDescription(error)) ?? string.Empty);
            }
            var result = Marshal.PtrToStringUTF8(nativeString);
            // The string is copied out before the native buffer is freed, so callers pass
            // ownership of that buffer to this method.
            Word_FreeBuffer(nativeString);
            return result ?? string.Empty;
        }

        internal static string IntPtrToStringUTF8(this IntPtr nativeString)
        {
            // Unlike the overload above, a zero pointer returns at once without calling
            // Word_FreeBuffer.
            if (nativeString == IntPtr.Zero)
            {
                return string.Empty;
            }

            var result = Marshal.PtrToStringUTF8(nativeString);
            Word_FreeBuffer(nativeString);

            return result ?? string.Empty;
        }
    }
}
