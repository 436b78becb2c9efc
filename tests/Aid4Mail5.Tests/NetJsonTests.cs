/*
 * Tests the one-line JSON exchange between the console models and their helper console: requests
 * built by NetJsonWriter, replies parsed by NetJsonReader and routed through ProcessConsoleEvent.
 * CapturedFolderTreeModel swaps the console's standard input for a memory stream, so each request
 * can be read back as text while the test plays the console by calling ProcessConsoleEvent itself.
 * GetFolderTree blocks until a reply or exit event arrives, so it runs on a worker task while the
 * test polls for the request line and then feeds the answer. The query console model is checked on
 * its own, reply by reply.
 */
using System.Text;
using System.Text.Json;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;
using Xunit;

namespace Aid4Mail5.Tests
{
    public class NetJsonTests
    {
        // A folder-tree model as after Run: marked running, its standard input a memory stream.
        sealed class CapturedFolderTreeModel : A4MFolderTreeConsoleModel
        {
            readonly MemoryStream _input = new MemoryStream();

            public CapturedFolderTreeModel()
            {
                // UTF8Encoding(false) writes no byte-order mark, so the captured bytes hold only
                // the request lines.
                _UTF8StandardInput = new StreamWriter(_input, new UTF8Encoding(false));
                _isA4MConsoleProcessRunning = true;
            }

            public string[] Lines()
            {
                // The whole stream is decoded on each call; RemoveEmptyEntries drops the empty
                // piece after the final newline, so the length counts the lines written.
                return Encoding.UTF8.GetString(_input.ToArray()).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            }

            public string WaitForLine(int count)
            {
                // Polls every 10 ms up to 500 times, about five seconds; if the line never comes,
                // the index below throws and fails the test.
                for (int i = 0; i < 500 && Lines().Length < count; i++)
                    Thread.Sleep(10);
                return Lines()[count - 1];
            }
        }

        /// <summary>
        /// Run on a worker task because GetFolderTree does not return until the test has fed it a
        /// reply or an exit.
        /// </summary>
        static Task<GetFolderTreeArgs> GetSourceTree(CapturedFolderTreeModel model) =>
            Task.Run(() => model.GetFolderTree(@"C:\Projects\P", "Session 1", "Mbox", @"C:\in.mbox", "", "source",
                true, false, true, false, true, true));

        // The session's folder-tree job: one request line out, the reply parsed into the tree,
        // then the console told to quit.
        [Fact]
        public async Task FolderTree_RequestLineOut_ReplyParsedIntoTree_ThenQuit()
        {
            var model = new CapturedFolderTreeModel();
            var call = GetSourceTree(model);

            using (JsonDocument request = JsonDocument.Parse(model.WaitForLine(1)))
            {
                JsonElement r = request.RootElement;
                // The first member, whatever its name, must carry the command.
                Assert.Equal("GetFolderTree", r.EnumerateObject().First().Value.GetString());
                Assert.Equal(@"C:\in.mbox", r.GetProperty("Location").GetString());
                Assert.Equal("source", r.GetProperty("Position").GetString());
                Assert.True(r.GetProperty("IncludeItemCount").GetBoolean());
                Assert.False(r.GetProperty("IncludeHiddenFolders").GetBoolean());
            }

            // The "\\t" in the C# literal is a JSON escape, so the third name reads back with a
            // real tab.
            model.ProcessConsoleEvent("{\"Command\":\"GetFolderTree\",\"ErrorCode\":0,\"Result\":{\"Folders\":["
                + "{\"Name\":\"[ROOT]\",\"Size\":120,\"Flags\":0},{\"Name\":\"Inbox\",\"Size\":20,\"Flags\":0},"
                + "{\"Name\":\"Inbox\\tWork\",\"Size\":5,\"Flags\":2}]}}", A4MCommandValues.CommandGetFolderTree);
            // WaitAsync bounds the wait so a missed reply fails the test instead of hanging it.
            GetFolderTreeArgs tree = await call.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(new[] { "[ROOT]", "Inbox", "Inbox\tWork" }, tree.Result.Folders.Select(f => f.Name));
            Assert.Equal(120, tree.Result.Folders[0].Size);
            Assert.Equal(2, tree.Result.Folders[2].Flags);

            model.Quit(true);
            Assert.Equal("{\"Command\":\"Quit\"}", model.WaitForLine(2));
        }

        // A reply that does not parse still ends the wait, with null; an exit with an error code
        // ends it with ExceptionEx carrying the code.
        [Fact]
        public async Task FolderTree_MalformedReplyGivesNull_ExitWithErrorThrows()
        {
            var model = new CapturedFolderTreeModel();
            var call = GetSourceTree(model);
            model.WaitForLine(1);
            // Truncated JSON: the call must still return.
            model.ProcessConsoleEvent("{\"Command\":\"GetFolderTree\",\"Result\":{\"Folders\":", A4MCommandValues.CommandGetFolderTree);
            Assert.Null(await call.WaitAsync(TimeSpan.FromSeconds(5)));

            call = GetSourceTree(model);
            model.WaitForLine(2);
            // No JSON text, only the exit event with code 3.
            model.ProcessConsoleEvent(null, A4MCommandValues.CommandA4MConsoleProcessExited, 3);
            var error = await Assert.ThrowsAsync<ExceptionEx>(() => call.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(3, error.ExitCode);
        }

        // Every request is one line, Command first, with all its members, nulls included; text
        // outside ASCII and line breaks inside values keep it on one line and read back intact.
        [Fact]
        public void Requests_AreOneJsonLineWithCommandFirstAndEveryMember()
        {
            // A bare command, one with a null member and one with non-ASCII text, CR, LF, tab and
            // quotes in a value.
            var requests = new A4MCommand[]
            {
                new A4MCommand { Command = "GetOutlookInfo" },
                new A4MCommandProxy { Command = "SetProxy", ProxyType = "Http", Enabled = true, Server = "proxy", Port = null },
                new A4MCommandStringEncryptDecrypt { Command = "StringEncrypt", Password = "", Value = "Müller\r\n\t\"ä\"" },
            };
            foreach (A4MCommand request in requests)
            {
                string line = new NetJsonWriter(request).BuildJson();
                Assert.DoesNotContain('\n', line);
                Assert.DoesNotContain('\r', line);

                using JsonDocument document = JsonDocument.Parse(line);
                var members = document.RootElement.EnumerateObject().ToList();
                Assert.Equal("Command", members[0].Name);
                // The member count equals the public property count of the runtime type, Command
                // included, so no member is dropped even when null.
                Assert.Equal(request.GetType().GetProperties().Length, members.Count);

                var copy = (A4MCommand)JsonSerializer.Deserialize(line, request.GetType());
                // Parsing with System.Text.Json and writing again gives the identical line, so the
                // escaping reads back intact.
                Assert.Equal(line, new NetJsonWriter(copy).BuildJson());
            }
            Assert.Contains("\"Port\":null", new NetJsonWriter(requests[1]).BuildJson());
            // "Müller" appears as is, so text outside ASCII is written unescaped.
            Assert.Contains("Müller", new NetJsonWriter(requests[2]).BuildJson());
        }

        // The query console files each reply in its own slot, typed as its readers use it.
        [Fact]
        public void QueryConsole_RepliesAreParsedIntoTheirSlots()
        {
            var console = A4MQueryConsoleModel.Get(false);

            console.ProcessConsoleEvent("{\"Command\":\"GetLicense\",\"ErrorCode\":0,\"Result\":12560,"
                + "\"ActivationCode\":\"AC-1\",\"Licensee\":\"Ann\",\"DateEnd\":\"2027-01-31\"}", "GetLicense");
            // 12560 in the reply is 0x3110.
            Assert.Equal(0x3110, console._licenseArgs.Result);
            Assert.Equal("Ann", console._licenseArgs.Licensee);
            Assert.Equal("2027-01-31", console._licenseArgs.DateEnd);

            console.ProcessConsoleEvent("{\"Command\":\"GetImapConfig\",\"ErrorCode\":0,\"EmailAddress\":\"a@b.c\","
                + "\"UserName\":\"a\",\"ServerHost\":\"imap.b.c\",\"ServerPort\":993}", "GetImapConfig");
            Assert.Equal("imap.b.c", console._getImapConfigArgs.ServerHost);
            Assert.Equal(993, console._getImapConfigArgs.ServerPort);

            console.ProcessConsoleEvent("{\"Command\":\"GetEmailFieldList\",\"ErrorCode\":0,"
                + "\"Result\":{\"Fields\":[\"SentTime\",\"Subject\"]}}", "GetEmailFieldList");
            Assert.Equal(new[] { "SentTime", "Subject" }, console._getEmailFieldListArgs.Result.Fields);

            console.ProcessConsoleEvent("{\"Command\":\"GetHardwareSig\",\"ErrorCode\":5,\"ErrorMsg\":\"No drive\"}", "GetHardwareSig");
            Assert.Equal(5, console._hardwareSigArgs.ErrorCode);
            Assert.Equal("No drive", console._hardwareSigArgs.ErrorMsg);
            // An error reply has no Result, which stays null while the code and message are
            // filled.
            Assert.Null(console._hardwareSigArgs.Result);

            console.ProcessConsoleEvent("{\"Command\":\"StringDecrypt\",\"ErrorCode\":0,\"Result\":\"s\\u00e9cret\"}", "StringDecrypt");
            Assert.Equal("sécret", console._stringEncryptDecryptArgs.Result);
        }

        // A line that fails leaves the object usable: same instance and type. A member of the
        // wrong type fails the read but the others, Command among them, are still filled, so a
        // reader thread can still route the line.
        [Fact]
        public void Reader_FailureLeavesTheObjectUsable()
        {
            // Truncated JSON, an array, an empty string and null.
            foreach (string bad in new[] { "{\"Command\":\"GetLicense\",\"Result\":", "[1,2]", "", null })
            {
                var original = new LicenseArgs { Command = "before" };
                object obj = original;
                Assert.False(NetJsonReader.ReadObject(bad, ref obj));
                Assert.Same(original, obj);
                // The truncated line holds "GetLicense" before it breaks off, yet Command stays
                // "before", so a line that fails to parse fills nothing.
                Assert.Equal("before", original.Command);
            }

            object license = new LicenseArgs();
            // Result is an object here where LicenseArgs takes a number, so the read fails;
            // Command is still filled from the line.
            Assert.False(NetJsonReader.ReadObject("{\"Command\":\"GetFolderTree\",\"ErrorCode\":0,\"Result\":{\"Folders\":[]}}", ref license));
            Assert.Equal("GetFolderTree", ((LicenseArgs)license).Command);
        }
    }
}
