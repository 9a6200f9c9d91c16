/*
 * Checks that IniFile writes an object's public properties to sections and reads them back into a
 * fresh object. It also checks direct section and key lookups and which inputs throw.
 */
using System.Globalization;
using Xunit;

namespace AutoEqDrop.Tests
{
    public class IniFileTests
    {
        public enum Level { Low, High }

        public class Sub
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Has one property of each kind the serializer meets: string, bool, enum, formatted
        /// number, hidden value, nested object, double, list and read-only computed value.
        /// </summary>
        public class Typed
        {
            public string Text { get; set; }
            public bool Flag { get; set; }
            public Level Level { get; set; }
            /// <summary>
            /// With D4, the value 7 is written as 0007 and still reads back as 7.
            /// </summary>
            [FormatString("D4")]
            public long Number { get; set; }
            /// <summary>
            /// Hidden keeps the value out of the file, so it reads back as null.
            /// </summary>
            [Hidden]
            public string Secret { get; set; }
            public Sub Sub { get; set; } = new Sub();
            public double Gain { get; set; }
            public List<string> Formats { get; set; } = new List<string>();
            public string Summary => Text + "!";
        }

        private static string NewIniPath()
        {
            return Path.Combine(TestAudio.NewFolder(), "test.ini");
        }

        [Fact]
        public void TypedObjectRoundTripsThroughTheFile()
        {
            var path = NewIniPath();
            var written = new Typed { Text = "a b", Flag = true, Level = Level.High, Number = 7, Secret = "s", Sub = { Name = "inner" }, Gain = 1.5, Formats = { "mp3", "flac" } };
            // The thread culture is saved so that the finally block can restore it for the other
            // tests.
            var culture = CultureInfo.CurrentCulture;
            var read = new Typed();
            try
            {
                // A comma decimal separator must not reach the file.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // Separate instances make the read go through the file rather than through state
                // held in memory.
                new IniFile(path) { NameOfRootSection = "MAIN" }.Write(written);
                new IniFile(path) { NameOfRootSection = "MAIN" }.Read(read);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // Booleans become Yes, lists are joined with ", ", and the nested object gets its own
            // section after a blank line. The read-only Summary is written even though it cannot
            // be read back.
            Assert.Equal("[MAIN]\nText = a b\nFlag = Yes\nLevel = High\nNumber = 0007\nGain = 1.5\nFormats = mp3, flac\nSummary = a b!\n\n[Sub]\nName = inner\n", File.ReadAllText(path));
            Assert.Equal(("a b", true, Level.High, 7L, null, "inner", 1.5), (read.Text, read.Flag, read.Level, read.Number, read.Secret, read.Sub.Name, read.Gain));
            Assert.Equal(new[] { "mp3", "flac" }, read.Formats);
        }

        [Fact]
        public void ReadOfAnUninitialisedSubObjectThrows()
        {
            var path = NewIniPath();
            File.WriteAllText(path, "[Sub]\nName = inner\n");

            // A section for a property whose object is null cannot be filled, so Read throws
            // instead of creating the object.
            Assert.Throws<InvalidOperationException>(() => new IniFile(path).Read(new Typed { Sub = null }));
        }

        [Fact]
        public void KeyValueAccess()
        {
            var path = NewIniPath();
            // The content holds a # comment line, a value containing "=", a repeated key and a
            // hyphenated key.
            File.WriteAllText(path, "[Main]\n# Note = hidden\nEquation = b=c\nCount = 1\nCount = 2\nOutput-Format = flac\nWhen = soon\n");
            var ini = new IniFile(path);
            ini.Read();

            // The commented line is not a key, so with the last argument false the default is
            // returned.
            Assert.Equal("none", ini.GetParameter("Main", "Note", "none", false));
            // Section names match regardless of case, and only the first "=" separates key from
            // value.
            Assert.Equal("b=c", ini.GetParameter("main", "Equation", "", true));
            // When a key is repeated, the later value wins.
            Assert.Equal(2, ini.GetParameter("Main", "Count", 0, true));
            // OutputFormat finds Output-Format, so hyphens in file keys are ignored when matching.
            Assert.Equal("flac", ini.GetParameter("Main", "OutputFormat", "", true));
            // A value that will not parse falls back to the default without throwing, even with
            // the last argument true.
            Assert.Equal(DateTime.MinValue, ini.GetParameter("Main", "When", DateTime.MinValue, true));
            // With the last argument true, a missing section or key throws.
            Assert.Throws<InvalidOperationException>(() => ini.GetParameter("Other", "Count", 0, true));
            Assert.Throws<InvalidOperationException>(() => ini.GetParameter("Main", "Missing", 0, true));

            ini.SetParameter("Extra", "Enabled", true);
            Assert.True(ini.GetParameter("Extra", "Enabled", false, true));
            // SetParameter adds the new section after the existing ones.
            Assert.Equal(new[] { "Main", "Extra" }, ini.GetSections());
        }
    }
}
