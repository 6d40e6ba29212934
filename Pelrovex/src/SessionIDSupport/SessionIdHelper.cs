/*
 * Gets the string SID tied to the current thread's desktop through Win32 calls. GetLogonSid takes
 * the thread's desktop handle and reads its user-SID information into a byte buffer. It converts
 * that SID to a string, copies the string into managed memory, then frees the native copy. A
 * failed conversion throws Win32Exception. A failed copy is logged instead.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Principal;
using Jalrorex.Logger;
using Pelrovex.Common.Extensions;

namespace Pelrovex.SessionIDSupport
{
    internal static class SessionIdHelper
    {
        /// <summary>
        /// This index makes GetUserObjectInformation return the SID of the user tied to the object.
        /// </summary>
        private const int UOI_USER_SID = 4;

        [DllImport("user32.dll")]
        static extern bool GetUserObjectInformation(IntPtr hObj, int nIndex,
          [MarshalAs(UnmanagedType.LPArray)] byte[] pvInfo,
          int nLength, out uint lpnLengthNeeded);

        [DllImport("user32.dll")]
        static extern IntPtr GetThreadDesktop(int dwThreadId);

        [DllImport("advapi32", CharSet = CharSet.Auto,
        SetLastError = true)]
        static extern bool ConvertSidToStringSid(
        [MarshalAs(UnmanagedType.LPArray)] byte[] pSID,
        out IntPtr ptrSid);

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        static extern IntPtr LocalFree(IntPtr hMem);

        public static string GetLogonSid()
        {
            var sid = "";
            var desktopHandle = GetThreadDesktop(GetCurrentThreadId());
            // The SID is read into a fixed 100-byte buffer, and its length is passed as nLength.
            var buffer = new byte[100];
            uint sizeRequired;
            GetUserObjectInformation(desktopHandle, UOI_USER_SID, buffer, buffer.Length,
            out sizeRequired);
            IntPtr strPtr;
            // SetLastError = true on the import lets GetLastWin32Error report why the conversion
            // failed.
            if (!ConvertSidToStringSid(buffer, out strPtr))
                throw new Win32Exception(Marshal.GetLastWin32Error(),
                "Can't convert Sid to string");
            try
            {
                // PtrToStringAuto matches the CharSet.Auto used on the ConvertSidToStringSid
                // import.
                sid = Marshal.PtrToStringAuto(strPtr);
            }
            catch (Exception ex)
            {
                Log.Error(ex.GetFullInfo());
            }
            finally
            {
                // The string that ConvertSidToStringSid allocated is released here.
                LocalFree(strPtr);
            }
            // If the copy threw, sid keeps its initial value.
            return sid;
        }

        private static ILogger42 Log { get; } = Logger42.GetLogger();
    }
}
