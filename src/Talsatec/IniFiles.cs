using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using IniFilesNativeMethods;

namespace Talsatec
{
    /// <summary>
    /// Thin wrappers over the Win32 profile-string functions, so section and key lookups follow
    /// that API's rules rather than any parsing of the file here.
    /// </summary>
    internal class IniFiles
    {
        /// <summary>
        /// Gets an ini file value like a dynamically linked library.
        /// </summary>
        /// <param name="section">The section name in brackets on the ini file.</param>
        /// <param name="key">The key value.</param>
        /// <param name="iniFilePath">The ini file path and name.</param>
        /// <returns>A string value on the ini file.</returns>
        /// <example>GetIniValue("Personal", "Name", @"c:\myfile,ini")</example>
        public static String GetIniValue(string section, string key, string iniFilePath, string defaultValue)
        {
            try
            {
                // The capacity is passed as the buffer size, so values longer than 1023 characters
                // come back truncated.
                StringBuilder value = new StringBuilder(1024);

                // A missing file gives the default directly, without calling into the native
                // reader.
                if (!File.Exists(iniFilePath))
                {
                    return defaultValue;
                }

                // The native call copies the default into the buffer itself when the section or
                // key is absent.
                NativeMethods.GetPrivateProfileString(section, key, defaultValue, value, (uint)value.Capacity, iniFilePath);

                return value.ToString();
            }
            catch (Exception exception)
            {
                new Exception("Error reading ini file: " + iniFilePath + " > [" + section + "] > " + key, exception);
                // Any failure while reading also falls back to the default, so callers never see
                // an exception.
                return defaultValue;
            }
        }

        /// <summary>
        /// Sets an ini file value by key with a value like a dynamically linked library
        /// </summary>
        /// <param name="section">The section name in brackets on the ini file.</param>
        /// <param name="key">The key value.</param>
        /// <param name="iniFilePath">The Ini File Path.</param>
        /// <param name="value">The ini value.</param>
        /// <example>SetIniValue("Personal", "Name", @"c:\myfile.ini", "value");</example>
        public static void SetIniValue(string section, string key, string iniFilePath, string value)
        {
            try
            {
                // A false result means nothing was written, for example when the folder is missing.
                if (!NativeMethods.WritePrivateProfileString(section, key, value, iniFilePath))
                {
                    throw new Win32Exception();
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Error writing ini file: " + iniFilePath + " > [" + section + "] > " + key, exception);
            }
        }

        /// <summary>
        /// Returns an array with all sections (one per entry)
        /// </summary>
        /// <example>ReadSections(@"c:\myfile.ini")</example>
        public static string[] ReadSections(string filePath)
        {
            // With a null section the API returns every section name, each ending in a null
            // character, with an extra null at the end.
            int chunkSize = 1024;
            while (true)
            {
                char[] buffer = new char[chunkSize];
                int bytesReturned = NativeMethods.GetPrivateProfileString(null, null, "", buffer, chunkSize, filePath);

                if (bytesReturned == 0)
                {
                    return null;
                }

                // When the buffer is too small the API returns its size minus two, so only a
                // smaller count proves the list fit. For example, 1024 is tried first, then 2048,
                // then 4096.
                if (bytesReturned < chunkSize - 2)
                {
                    string result = new string(buffer, 0, bytesReturned);
                    // Splitting on the null separators and dropping empty entries removes the
                    // final double terminator.
                    return result.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }

                chunkSize *= 2;
            }
        }

        /// <summary>
        /// Returns an array with all keys of a section (one per entry)
        /// </summary>
        /// <example>ReadKeys("Personal", @"c:\myfile.ini")</example>
        public static string[] ReadKeys(string section, string filePath)
        {
            // With a null key the API lists every key name in the section, using the same
            // null-separated layout as the section list.
            int chunkSize = 1024;
            while (true)
            {
                char[] buffer = new char[chunkSize];
                int bytesReturned = NativeMethods.GetPrivateProfileString(section, null, "", buffer, chunkSize, filePath);

                if (bytesReturned == 0)
                {
                    return null;
                }

                // A count of the buffer size minus two means the list was cut off, so the loop
                // retries with twice the buffer.
                if (bytesReturned < chunkSize - 2)
                {
                    string result = new string(buffer, 0, bytesReturned);
                    return result.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }

                chunkSize *= 2;
            }
        }
    }
}
