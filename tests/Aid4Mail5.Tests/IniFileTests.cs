/*
 * Tests the app's INI readers and writers, the key-file reader and the log collection against real
 * files in a temporary folder. Each test writes its input with WriteText or a writer, reads it
 * through a reader or reader-writer, then checks typed values or the exact text written back.
 * Reader-writers are used in two passes: read, insert or modify lines by index, write; a separate
 * reader then checks the result as at startup. Encoding detection is reached through
 * KeyFileReader.GetFileEncoding on a scratch file. Dispose removes the folder afterwards.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using Aid4Mail5.ViewModel;
using Xunit;

namespace Aid4Mail5.Tests
{
    public sealed class IniFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, since xUnit creates a new
        /// instance for every test.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "a4m-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Expected file texts join lines with this and end with one, so the comparisons expect
        /// writers to end every line with Environment.NewLine.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        string PathOf(string name) => Path.Combine(_dir, name);

        /// <summary>
        /// The folder is created first because File.WriteAllText does not create directories. With
        /// no lines the file holds just one newline, which is enough for callers that overwrite it
        /// with raw bytes afterwards.
        /// </summary>
        string WriteText(string name, params string[] lines)
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(PathOf(name), string.Join(NL, lines) + NL);
            return PathOf(name);
        }

        /// <summary>
        /// Guarded because a test may never create the folder.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        // The way the app, GUI and session settings are saved: look the key up, insert it when
        // absent, modify it when present, write; then read it back as at startup.
        [Fact]
        public void Settings_SavedByReaderWriter_AreReadBackAtStartup()
        {
            // The Config subfolder does not exist yet; the next lines show ReadAppIniFile
            // returning 0 on a missing file and creating its folder.
            string path = PathOf("Config/A4M.ini");
            var rw = new IniFileReaderWriter(path);
            Assert.Equal(0, rw.ReadAppIniFile());
            Assert.True(Directory.Exists(Path.GetDirectoryName(path)));
            // Each insert goes at ++pos, so the lines land in order after the section line at
            // index 0.
            int pos = 0;
            rw.InsertSectionLine(pos, "INI");
            // A full key is the section and key, lower-cased and joined by a dot; a negative index
            // means absent, which is the insert-when-absent step of a save.
            if (rw.FindFullKey("ini.fileversion") < 0)
                rw.InsertLine(++pos, "ini.fileversion", "FileVersion", "1.2");
            rw.InsertBlankLine(++pos);
            rw.InsertSectionLine(++pos, "App");
            rw.InsertLine(++pos, "app.checkappupdate", "CheckAppUpdate", true);
            // Bool, enum, int and string values each go through their own overload and must all
            // read back as typed.
            rw.InsertLine(++pos, "app.result", "Result", MessageBoxDlgResult.Retry);
            rw.InsertLine(++pos, "app.zoom", "Zoom", 3);
            rw.InsertLine(++pos, "app.template", "Template", "{Name} *");
            Assert.True(rw.WriteFile());

            // A fresh instance rereads the file written above and changes an existing value in
            // place rather than inserting it.
            rw = new IniFileReaderWriter(path);
            rw.ReadAppIniFile();
            rw.ModifyValue(rw.FindFullKey("app.checkappupdate"), false);
            Assert.True(rw.Read("app.zoom", out int zoom));
            Assert.Equal(3, zoom);
            Assert.True(rw.WriteFile());

            // A plain reader looks up by section and key; the lower-case section and upper-case
            // key in the enum read show that lookups ignore case.
            var reader = new IniFileReader(path);
            Assert.Equal(0, reader.ReadAppIniFile());
            Assert.True(reader.Read("INI", "FileVersion", out string version));
            Assert.Equal("1.2", version);
            Assert.True(reader.Read("App", "CheckAppUpdate", out bool check));
            Assert.False(check);
            // An enum read takes the enum type and returns the value as a boxed Enum.
            Assert.True(reader.Read("app", "RESULT", typeof(MessageBoxDlgResult), out Enum result));
            Assert.Equal(MessageBoxDlgResult.Retry, result);
            Assert.True(reader.Read("App", "Template", out string template));
            Assert.Equal("{Name} *", template);
        }

        [Fact]
        public void WriteFile_RewritesOnlyWhenAKeyOrValueChanged()
        {
            // A comment, a key and value padded with spaces, and two blank lines in a row, so the
            // test can tell an untouched rewrite from a normalized one.
            string path = WriteText("Gui.ini", "; comment", "[UI]", "  Width = 10  ", "", "", "[Editor]", "Font=Arial");
            string original = File.ReadAllText(path);
            var rw = new IniFileReaderWriter(path);
            rw.ReadGuiIniFile();
            Assert.True(rw.WriteFile());
            // With nothing changed the file stays byte for byte the same, padding and double blank
            // line included.
            Assert.Equal(original, File.ReadAllText(path));

            rw.ModifyValue(rw.FindFullKey("ui.width"), 12);
            Assert.True(rw.WriteFile());
            // Once a value changes the whole file is rewritten normalized: the key line loses its
            // padding and the two blank lines become one, while the comment is kept.
            Assert.Equal(string.Join(NL, "; comment", "[UI]", "Width=12", "", "[Editor]", "Font=Arial") + NL, File.ReadAllText(path));
        }

        [Fact]
        public void AppIni_RecentProjects_AreWrittenOnlyWhenInsertedAgain_AndCountUpToTheMaximum()
        {
            // With a maximum of 10 this makes 11 entries, C:\P1 to C:\P11, one more than the menu
            // may show.
            var entries = Enumerable.Range(1, App.MaxRecentProjects + 1).Select(i => @"C:\P" + i).ToArray();
            string path = WriteText("A4M.ini", new[] { "[App]", "A=1", "[RecentProjects]" }.Concat(entries).ToArray());
            string original = File.ReadAllText(path);

            // The recent projects menu reads at most the maximum
            var menu = new IniFileReader(path);
            // The second argument caps how many lines of the section are read; the lines are taken
            // whole, since these entries have no "=".
            menu.ReadSectionFullLines("RecentProjects", App.MaxRecentProjects);
            Assert.Equal(entries.Take(App.MaxRecentProjects), menu.Lines);

            // Rebuilds the recent list as a save does: the section line and the first count
            // entries are inserted right after the "app.a" line.
            IniFileReaderWriter ReinsertRecent(int count)
            {
                var rw = new IniFileReaderWriter(path);
                rw.ReadAppIniFile();
                int pos = rw.FindFullKey("app.a");
                rw.InsertSectionLine(++pos, "RecentProjects");
                foreach (string entry in entries.Take(count))
                    rw.InsertValueLine(++pos, entry);
                return rw;
            }

            // Entries beyond the maximum do not count, so the same first ten leave the file alone
            Assert.True(ReinsertRecent(App.MaxRecentProjects).WriteFile());
            Assert.Equal(original, File.ReadAllText(path));

            // Two entries instead of ten: the rewrite drops C:\P3 to C:\P11, the 11th included.
            var fewer = ReinsertRecent(2);
            Assert.True(fewer.WriteFile());
            Assert.Equal(string.Join(NL, "[App]", "A=1", "[RecentProjects]", @"C:\P1", @"C:\P2") + NL, File.ReadAllText(path));

            // Read and written with nothing reinserted, the file loses the whole section, so the
            // list is only kept when a save inserts it again.
            var none = new IniFileReaderWriter(path);
            none.ReadAppIniFile();
            none.WriteFile();
            Assert.DoesNotContain("RecentProjects", File.ReadAllText(path));
        }

        // GUI and session saves drop a section before writing it again
        [Fact]
        public void DeleteSection_RemovesTheSectionUpToItsBlankLine()
        {
            string path = WriteText("Gui.ini", "[UI-Source]", "EML=C:\\a", "", "[UI]", "X=1");
            var rw = new IniFileReaderWriter(path);
            rw.ReadGuiIniFile();
            // The lower-case name still matches "[UI-Source]", and the blank line after the
            // section goes with it; an unknown name changes nothing and does not throw.
            rw.DeleteSection("ui-source");
            rw.DeleteSection("unknown");
            rw.WriteFile();
            Assert.Equal(string.Join(NL, "[UI]", "X=1") + NL, File.ReadAllText(path));
        }

        // Project.ini: the session list is not kept on read, so a save writes it afresh
        [Fact]
        public void ProjectIni_SessionListIsWrittenAfreshAfterItsHeader()
        {
            string path = WriteText("Project.ini", "[Project]", "Stemming=\"(None)\"", "", "[SessionList]", "Session 1", "Session 2");
            var rw = new IniFileReaderWriter(path);
            rw.ReadProjectIniFile();
            // Given a section name alone, FindFullKey finds the section line, so ++index puts the
            // new value right below "[SessionList]".
            int index = rw.FindFullKey("sessionlist");
            rw.InsertValueLine(++index, IniFileIOBase.AddQuotesInList("Session 2"));
            Assert.True(rw.WriteFile());
            // Both old entries are gone and only the inserted one is written; the quoted Stemming
            // value and the blank line before the section are kept as they were.
            Assert.Equal(string.Join(NL, "[Project]", "Stemming=\"(None)\"", "", "[SessionList]", "Session 2") + NL, File.ReadAllText(path));
        }

        // Session settings files: values are unquoted, the first of a repeated key wins and every
        // line of FilterFolderList is a folder, "=" or not; the quoted root marker reads back as the
        // source tree root's path "Root".
        [Fact]
        public void SettingsReader_UnquotesValues_AndReadsFilterFoldersInFileOrder()
        {
            // No folder is created here, so WriteFile returning 0 shows the writer creating the
            // Session subfolder itself.
            var writer = new IniFileWriter(PathOf("Session/Session 1.ini"));
            writer.AddSectionWithoutNewLine("Source");
            // Quoting keeps the leading and trailing spaces; the read below returns them with the
            // quotes removed.
            writer.AddLine("Location", IniFileIOBase.AddQuotes(" C:\\Mail "));
            // A repeated key; the read below returns the first value.
            writer.AddLine("Location", "second");
            // A null int? is written as the key with an empty value, which reads back as "".
            writer.AddLine("Port", (int?)null);
            writer.AddSection("FilterFolderList");
            writer.AddLine(IniFileIOBase.AddQuotesInList("[ROOT]"));
            // In this section a line containing "=" is still one folder, not a key, as the failed
            // "Inbox" read shows.
            writer.AddLine("Inbox=Old");
            writer.AddLine(IniFileIOBase.AddQuotesInList("'Sent'"));
            Assert.Equal(0, writer.WriteFile());

            var reader = new IniFileReader(PathOf("Session/Session 1.ini"));
            Assert.Equal(0, reader.ReadSettingsIniFile());
            Assert.True(reader.Read("Source", "Location", out string location));
            Assert.Equal(" C:\\Mail ", location);
            Assert.True(reader.Read("Source", "Port", out string port));
            Assert.Equal("", port);
            Assert.False(reader.Read("FilterFolderList", "Inbox", out string _));
            Stack folders = null;
            // Passing null lets the call supply the stack. Stack.ToArray lists items from the top
            // down, so getting file order back means the folders were pushed last line first and
            // pop off in file order.
            reader.CopyFilterFolderList(ref folders);
            Assert.Equal(new object[] { "Root", "Inbox=Old", "'Sent'" }, folders.ToArray());
        }

        [Fact]
        public void TypedReads_ReportMissingOrMalformedValues()
        {
            // Each value tests a case: "1", a non-numeric "on", an int with trailing text, a value
            // above Int32.MaxValue (2147483647) and a bare 0 for an enum.
            string path = WriteText("Progress.ini", "[Progress]", "Done=1", "Paused=on", "Count=12x", "Size=5000000000", "Rate=0");
            var reader = new IniFileReader(path);
            reader.ReadProgressIniFile();
            Assert.True(reader.Read("Progress", "Done", out bool done) && done);
            Assert.True(reader.Read("Progress", "Paused", out bool paused));
            // "on" is accepted as present but reads as false; "1" is what reads as true.
            Assert.False(paused);
            Assert.False(reader.Read("Progress", "Missing", out bool _));
            Assert.False(reader.Read("Progress", "Count", out int count));
            // A malformed int fails the read and leaves the out value at 0.
            Assert.Equal(0, count);
            Assert.True(reader.Read("Progress", "Size", out long size));
            Assert.Equal(5000000000L, size);
            // The numeric text 0 reads as the enum's None value, while a non-numeric text such as
            // "on" fails the enum read.
            Assert.True(reader.Read("Progress", "Rate", typeof(MessageBoxDlgResult), out Enum rate));
            Assert.Equal(MessageBoxDlgResult.None, rate);
            Assert.False(reader.Read("Progress", "Paused", typeof(MessageBoxDlgResult), out Enum _));
        }

        // An IMAP account file and a field list's Info section, each with a line of blanks only.
        [Fact]
        public void AccountAndSectionReads_GoOnPastBlankOnlyLines()
        {
            // The " \t" line sits between two keys, so a reader that stopped at it would miss
            // UserName.
            string path = WriteText("a@b.com.ini", "[IMAP_Account]", "ServerHost=imap.b.com", " \t", "UserName=a");
            var reader = new IniFileReader(path);
            Assert.Equal(0, reader.ReadFile());
            Assert.True(reader.Read("IMAP_Account", "UserName", out string user));
            Assert.Equal("a", user);
            reader = new IniFileReader(path);
            Assert.Equal(0, reader.ReadSectionKeysAndValues("IMAP_Account"));
            // Here values are stored under the section and key lower-cased and run together with
            // no dot, unlike the dotted keys of FindFullKey.
            Assert.Equal("a", reader.GetValue("imap_accountusername"));
        }

        [Fact]
        public void MissingFiles_ReadersThrow_ReaderWriterStartsEmpty()
        {
            // Plain readers and the key-file reader throw on a missing file already in the
            // constructor, while the reader-writer below treats it as empty.
            Assert.Throws<IOException>(() => new IniFileReader(PathOf("none.ini")));
            Assert.Throws<IOException>(() => new KeyFileReader(PathOf("none.key")));
            var rw = new IniFileReaderWriter(PathOf("new/none.ini"));
            Assert.Equal(0, rw.ReadSettingsIniFile());
            // An empty reader-writer holds just the END line that closes its line list.
            Assert.Equal(LINE_TYPE.END, Assert.Single(rw.Lines).lineType);
        }

        /// <summary>
        /// The first five rows start with a byte-order mark; the UTF-32 little-endian one begins
        /// like the UTF-16 one and must still be told apart. The last three have none: valid UTF-8
        /// comes back as UTF-8 with a 3-byte preamble, plain ASCII as us-ascii with none.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }, "utf-8", 3)]
        [InlineData(new byte[] { 0xFF, 0xFE, 0x41, 0x00 }, "utf-16", 2)]
        [InlineData(new byte[] { 0xFE, 0xFF, 0x00, 0x41 }, "utf-16BE", 2)]
        [InlineData(new byte[] { 0xFF, 0xFE, 0x00, 0x00 }, "utf-32", 4)]
        [InlineData(new byte[] { 0x00, 0x00, 0xFE, 0xFF }, "utf-32BE", 4)]
        [InlineData(new byte[] { 0x41, 0x3D, 0xC3, 0xA9 }, "utf-8", 3)]
        [InlineData(new byte[] { 0x41, 0x3D, 0x42 }, "us-ascii", 0)]
        [InlineData(new byte[] { 0x41 }, "us-ascii", 0)]
        public void GetFileEncoding_FromPreambleOrContent(byte[] bytes, string webName, int preambleLength)
        {
            Encoding encoding = DetectEncoding(bytes);
            Assert.Equal(webName, encoding.WebName);
            Assert.Equal(preambleLength, encoding.GetPreamble().Length);
        }

        // An INI file is read through its detected encoding: ANSI text (not valid UTF-8) through the
        // Windows ANSI code page, a BOM's Unicode; binary or truncated text gets none and is refused.
        [Fact]
        public void IniFiles_AreReadThroughTheirDetectedEncoding_BinaryIsRefused()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;    // ANSI code page 1252
            // WriteText creates the folder and file first; the bytes then replace its content. The
            // text holds non-ASCII bytes that are not valid UTF-8.
            File.WriteAllBytes(WriteText("Ansi.ini"), new byte[] { 0x5B, 0x41, 0x5D, 0x0A, 0x4E, 0x3D, 0x4D, 0xFC, 0x6C, 0x6C, 0x65, 0x72, 0xE9 });
            var ansi = new IniFileReader(PathOf("Ansi.ini"));
            Assert.Equal(0, ansi.ReadIniFile());
            Assert.True(ansi.Read("A", "N", out string name));
            Assert.Equal("Mülleré", name);

            // Encoding.Unicode writes UTF-16 with its byte-order mark; the spaces around "=" and
            // the quotes are removed on read.
            File.WriteAllText(PathOf("Auth.ini"), "[Google]" + NL + "ClientID = \"élan\"" + NL, Encoding.Unicode);
            var unicode = new IniFileReader(PathOf("Auth.ini"));
            Assert.Equal(0, unicode.ReadAuthGoogleIniFile());
            Assert.True(unicode.Read("Google", "ClientID", out string id));
            Assert.Equal("élan", id);

            // A NUL byte or a cut-off multi-byte sequence leaves the encoding null even though
            // GetFileEncoding returns true.
            Assert.Null(DetectEncoding(new byte[] { 0x41, 0x00, 0x42 }));
            Assert.Null(DetectEncoding(new byte[] { 0x41, 0xE2, 0x82 }));

            // With no encoding the reader refuses the file
            File.WriteAllBytes(WriteText("Bin.ini"), new byte[] { 0x5B, 0x41, 0x5D, 0x0A, 0x00 });
            // ReadIniFile reports a file with no detected encoding by returning -1.
            Assert.Equal(-1, new IniFileReader(PathOf("Bin.ini")).ReadIniFile());
        }

        /// <summary>
        /// KeyFileReader's constructor needs an existing file, so a scratch file is written and
        /// then overwritten with the bytes; each call reuses the same name.
        /// </summary>
        Encoding DetectEncoding(byte[] bytes)
        {
            string path = WriteText("enc.ini");
            File.WriteAllBytes(path, bytes);
            Encoding encoding = null;
            Assert.True(new KeyFileReader(path).GetFileEncoding(ref encoding));
            return encoding;
        }

        [Fact]
        public void KeyFile_KeysAreRawAndCaseSensitive_OnlySemicolonComments()
        {
            string path = WriteText("A4MFull.key", "; licence", "Name = Bob", "#Edition=3", "Trial=YES", "Days=30", "Days=1", "days=2");
            var key = new KeyFileReader(path);
            Assert.Equal(0, key.ReadFile());
            // The key keeps its trailing space and the value its leading space: the line is split
            // at "=" and nothing is trimmed.
            Assert.True(key.Read("Name ", out string name));
            Assert.Equal(" Bob", name);
            Assert.False(key.Read("Name", out string _));
            // "#Edition" is an ordinary key; only lines starting with ";" are comments, as the
            // failed read of "; licence" shows.
            Assert.True(key.Read("#Edition", out int edition));
            Assert.Equal(3, edition);
            Assert.True(key.Read("Trial", out bool trial) && trial);
            Assert.True(key.Read("Days", out int days));
            // The first "Days" line wins, and "days" is a separate key because lookups here keep
            // case.
            Assert.Equal(30, days);
            Assert.False(key.Read("; licence", out string _));
        }

        [Fact]
        public void LogCollection_RaisesOnlyTheResetItIsAskedFor()
        {
            var log = new LogCollection();
            var actions = new List<NotifyCollectionChangedAction>();
            log.CollectionChanged += (s, e) => actions.Add(e.Action);
            log.Add(new ErrorLogLine("Error 1"));
            log.Add(new ProgressLogLine("Done"));
            // Adding items raises no event; only the explicit call below raises one, a single
            // Reset, with both items kept.
            Assert.Empty(actions);
            log.NotifyCollectionChanged();
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
            Assert.Equal(2, log.Count);
        }
    }
}
