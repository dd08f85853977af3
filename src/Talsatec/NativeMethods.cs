/*
 * Declares P/Invoke bindings to the Unicode profile-string functions of kernel32, which read and
 * write INI values. Both read declarations bind the same GetPrivateProfileStringW export and
 * differ only in buffer and size types.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace IniFilesNativeMethods
{
    /// <summary>
    /// The Win32 profile-string functions of kernel32 that IniFiles calls.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW")]
        public static extern uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, uint size, string filePath);

        /// <summary>
        /// A char[] buffer keeps the embedded nulls that separate names in a returned list, which a
        /// StringBuilder result would cut at the first null.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW")]
        public static extern int GetPrivateProfileString(string section, string key, string defaultValue, char[] returnedString, int size, string filePath);

        /// <summary>
        /// SetLastError lets a caller read the Win32 error code after a false return.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "WritePrivateProfileStringW", SetLastError = true)]
        public static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);
    }
}
