/*
 * Tests IniFiles reads, writes and listings against a config.ini in a temporary folder, covering
 * round trips, section scoping, defaults, absent files and long name lists.
 */
using System;
using System.IO;
using System.Linq;
using Talsatec;
using Xunit;

namespace UILanguage.Tests
{
    public class IniFilesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts with its own empty
        /// folder, which Dispose deletes recursively.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        private string ConfigIni => Path.Combine(folder, "config.ini");

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OkWritesTheChosenCodeToBothKeysAndReplacesTheLastChoice()
        {
            // The empty-string pass checks that an empty value is stored and read back as empty
            // rather than replaced by the default, and that rewriting replaces values without
            // adding keys.
            foreach (string code in new[] { "de-at", "" })
            {
                IniFiles.SetIniValue("I18N", "ForcedLanguage", ConfigIni, code);
                IniFiles.SetIniValue("I18N", "Language1", ConfigIni, code);

                Assert.Equal(code, IniFiles.GetIniValue("I18N", "ForcedLanguage", ConfigIni, "default"));
                Assert.Equal(code, IniFiles.GetIniValue("I18N", "Language1", ConfigIni, "default"));
            }
            Assert.Equal(new[] { "ForcedLanguage", "Language1" }, IniFiles.ReadKeys("I18N", ConfigIni));
        }

        [Fact]
        public void StartReadsTheStoredCodeOrTheDefault()
        {
            Assert.Equal("default", IniFiles.GetIniValue("I18N", "ForcedLanguage", ConfigIni, "default"));

            // The Window section also holds ForcedLanguage=it, so getting de-ch shows the lookup
            // is scoped to the named section.
            File.WriteAllText(ConfigIni, "[Window]\r\nForcedLanguage=it\r\n[I18N]\r\nForcedLanguage=de-ch\r\n");

            Assert.Equal("de-ch", IniFiles.GetIniValue("I18N", "ForcedLanguage", ConfigIni, "default"));
            // A key missing from an existing section still yields the default.
            Assert.Equal("default", IniFiles.GetIniValue("I18N", "Language1", ConfigIni, "default"));
        }

        [Fact]
        public void ListsAllSectionsAndKeysInFileOrder()
        {
            // With no file yet, both listings return null rather than an empty array.
            Assert.Null(IniFiles.ReadSections(ConfigIni));
            Assert.Null(IniFiles.ReadKeys("I18N", ConfigIni));

            // 300 names take more than the first buffer of 1024 characters.
            string[] names = Enumerable.Range(0, 300).Select(i => "Name" + i).ToArray();
            // Builds [I18N] holding Name0=1 to Name299=1, followed by sections [Name0] to
            // [Name299].
            File.WriteAllLines(ConfigIni, names.Select(name => name + "=1").Prepend("[I18N]").Concat(names.Select(name => "[" + name + "]")));

            Assert.Equal(names.Prepend("I18N"), IniFiles.ReadSections(ConfigIni));
            Assert.Equal(names, IniFiles.ReadKeys("I18N", ConfigIni));
        }
    }
}
