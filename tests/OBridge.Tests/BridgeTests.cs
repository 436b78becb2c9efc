/*
 * Builds each store through the program itself (PST and MSG in Create mode) or as a zip of .eml
 * entries (OLM), then reopens it and checks the replies line by line. The helpers Start, Open and
 * AddItem fix the call order the program expects: options first, then file open, then folders and
 * items. Each item is added as a byte count plus raw content, optionally given metadata, and only
 * then saved. Every test asserts exact reply text, so any change to the program's wording or
 * ordering shows up here first.
 */
using Xunit;
using System.IO.Compression;
using System.Text;

namespace OBridge.Tests;

/// <summary>
/// Each test starts the OBridge program and drives it with command lines; the stores it reads
/// are written through the program itself, or zipped here for OLM.
/// </summary>
public class BridgeTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own temporary folder, and
    /// Dispose removes it with everything written inside.
    /// </summary>
    readonly string _dir = Directory.CreateTempSubdirectory("obridge-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    static string Eml(int n) =>
        $"From: Ann <ann@example.com>\r\nTo: Bob <bob@example.com>\r\nSubject: Hello {n}\r\n" +
        $"Message-ID: <{n}@example.com>\r\nDate: Mon, 01 Jan 2024 10:0{n}:00 +0000\r\nMIME-Version: 1.0\r\n" +
        $"Content-Type: text/plain; charset=utf-8\r\n\r\nBody {n}\r\n";

    static Bridge Start(string mode, params string[] options)
    {
        var bridge = new Bridge();
        // The count is options.Length + 1 because filemode is put first. Start("Create",
        // "includeemptyfolders=true") sends "app setoptions 2" followed by two option lines, and
        // the reply carries the ID as "1 OK".
        Assert.Equal("1 OK", bridge.Send($"app setoptions {options.Length + 1}", ["filemode=" + mode, .. options]));
        return bridge;
    }

    static Bridge Open(string path, params string[] options)
    {
        // Opening for inspection always uses Read mode, so these sessions cannot change the store.
        var bridge = Start("Read", options);
        Assert.Equal("OK", bridge.Ask($"file open \"{path}\""));
        return bridge;
    }

    static void AddItem(Bridge bridge, string eml, params string[] metadata)
    {
        // The byte count sent with item add is the UTF-8 length, which matches the bytes sent and
        // not the character count.
        byte[] content = Encoding.UTF8.GetBytes(eml);
        Assert.Equal("1 OK", bridge.SendBytes($"item add {content.Length}", content));
        // addmetadata is sent only when there is metadata, since a count of 0 is refused (see
        // Options_BadNamesAndValuesAreReportedTogether).
        if (metadata.Length > 0) Assert.Equal("1 OK", bridge.Send($"item addmetadata {metadata.Length}", metadata));
        Assert.Equal("OK", bridge.Ask("item save"));
    }

    /// <summary>Inbox (items 1, 2), Inbox\Sub (item 3) and an empty folder, written through the program.</summary>
    string MakePst(string name = "store.pst")
    {
        string path = Path.Combine(_dir, name);
        using var bridge = Start("Create");
        Assert.Equal("OK", bridge.Ask($"file open \"{path}\""));
        Assert.Equal("OK", bridge.Ask("folder add Inbox"));
        AddItem(bridge, Eml(1));
        AddItem(bridge, Eml(2));
        // Inside quotes, a tab separates folder levels, so this adds Sub under Inbox and item 3
        // goes there.
        Assert.Equal("OK", bridge.Ask("folder add \"Inbox\tSub\""));
        AddItem(bridge, Eml(3));
        // Empty never gets an item, so it appears in listings only after includeemptyfolders=true
        // is set.
        Assert.Equal("OK", bridge.Ask("folder add Empty"));
        // The session is ended and exit code 0 is checked before the path is returned, so readers
        // open a store whose writer has already exited.
        Assert.Equal("OK", bridge.Ask("app exit"));
        Assert.Equal(0, bridge.WaitForExit());
        return path;
    }

    string MakeMsg(string name = "mail.msg")
    {
        // The "out" folder does not exist yet; the open in Create mode makes it.
        string path = Path.Combine(_dir, "out", name);
        using var bridge = Start("Create");
        Assert.Equal("OK", bridge.Ask($"file open \"{path}\""));
        AddItem(bridge, Eml(4), "PR_MESSAGE_FLAGS=1");
        // A .msg holds the one item saved, and the file is closed rather than the program exited;
        // disposing the bridge ends the session.
        Assert.Equal("OK", bridge.Ask("file close"));
        return path;
    }

    string MakeOlm(params (string Entry, string Text)[] entries)
    {
        string path = Path.Combine(_dir, "mail.olm");
        // OLM is read as a zip whose entry paths give the folder, so ("Inbox/1.eml", text) becomes
        // item 1 in Inbox.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (entry, text) in entries)
        {
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(text);
        }
        return path;
    }

    [Fact]
    public void Session_SetUpLicenceAndExit()
    {
        using var bridge = new Bridge();
        // A GUID-based name keeps the mutex, and the log lookup below, unique to this run.
        string name = "obridge-" + Guid.NewGuid();
        Assert.Equal("OK", bridge.Ask("app logclientcommunication"));
        Assert.Equal("OK", bridge.Ask("app setmutex " + name));
        // An option starting with "?" and a quoted value are both accepted, since the whole batch
        // answers 1 OK.
        Assert.Equal("1 OK", bridge.Send("app setoptions 3", "filemode=Append", "?skipped", "includeemptyfolders=\"true\""));
        Assert.Equal("1 OK", bridge.SendBytes("app setlicense 5", "abcde"u8.ToArray()));
        Assert.Equal("OK", bridge.Ask("app exit"));
        Assert.Equal(0, bridge.WaitForExit());
        // Single demands exactly one log in the temp folder mentioning this run's mutex name, and
        // "S: 1 OK" shows the program's replies are logged.
        string log = Directory.GetFiles(Path.GetTempPath(), "OBridgeLog-*.txt").Single(file => File.ReadAllText(file).Contains(name));
        Assert.Contains("S: 1 OK", File.ReadAllText(log));
        File.Delete(log);

        // The licence class of the stand-in refuses every key.
        var api = new BelsaRel.OBridge.Api();
        api.SetLicenseKey("encoded key", name);
        Assert.False(api.IsLicensed);
    }

    [Fact]
    public void Session_EndsWhenClientMutexIsGone()
    {
        using var bridge = new Bridge();
        string name = "obridge-" + Guid.NewGuid();
        var held = new ManualResetEventSlim();
        var release = new ManualResetEventSlim();
        // A Mutex must be released by the thread that took it, so a dedicated thread owns it from
        // creation to ReleaseMutex.
        var client = new Thread(() =>
        {
            using var mutex = new Mutex(true, name);
            held.Set();
            release.Wait();
            mutex.ReleaseMutex();
        });
        client.Start();
        held.Wait();
        Assert.Equal("OK", bridge.Ask("app logclientcommunication false"));
        Assert.Equal("OK", bridge.Ask("app setmutex " + name));
        // A null result here means the program is still running after 1500 ms, because the mutex
        // it watches is still held.
        Assert.Null(bridge.WaitForExit(1500));
        release.Set();
        client.Join();
        // Once the client thread releases the mutex, the program ends on its own with exit code 0.
        Assert.Equal(0, bridge.WaitForExit());
    }

    [Fact]
    public void OpenAndClose_EachFormat()
    {
        string pst = MakePst();
        // The upper-case .OST copy still opens, so the extension check ignores case.
        string ost = Path.ChangeExtension(pst, ".OST");
        File.Copy(pst, ost);
        string olm = MakeOlm(("Inbox/1.eml", Eml(1)));
        foreach (string path in new[] { pst, ost, olm, MakeMsg() })
        {
            using var bridge = Open(path);
            Assert.Equal("OK", bridge.Ask("file close"));
        }
    }

    [Fact]
    public void FolderTree_ListFullAndVisibleRoot()
    {
        using var bridge = Open(MakePst());
        // Without includeemptyfolders, the list leaves out Empty and shows levels joined by tabs.
        Assert.Equal(["Inbox", "Inbox\tSub"], bridge.AskLines("folder list"));
        string rootId = bridge.Ask("folder visiblerootuid");
        Assert.Matches("^OK [0-9A-F]{48}$", rootId);
        Assert.Equal("1 OK", bridge.Send("app setoptions 1", "includeemptyfolders=true"));
        // Each full line is the path parts followed by three fields. For
        // "Inbox\tSub\t<uid>\t…\t1", d[..^3] gives "Inbox/Sub", d[^3] is the 48-hex-digit uid and
        // d[^1] is the count 1.
        var details = bridge.AskLines("folder list full").Select(line => line.Split('\t')).ToList();
        Assert.Equal(["Inbox", "Inbox/Sub", "Empty"], details.Select(d => string.Join("/", d[..^3])));
        Assert.Equal(["2", "1", "0"], details.Select(d => d[^1]));
        Assert.All(details, d => Assert.Matches("^[0-9A-F]{48}$", d[^3]));
    }

    [Fact]
    public void FolderNavigation_ExistsSelectNextAndDetails()
    {
        using var bridge = Open(MakePst());
        Assert.Equal("YES", bridge.Ask("folder exists \"Inbox\tSub\""));
        // A backslash is accepted as a level separator as well as a tab.
        Assert.Equal("YES", bridge.Ask("folder exists Inbox\\Sub"));
        Assert.Equal("NO", bridge.Ask("folder exists Outbox"));
        Assert.Equal("OK", bridge.Ask("folder select Inbox"));
        Assert.Equal("OK 2", bridge.Ask("folder itemcount"));
        // selectnext answers with the newly selected path. With empty folders excluded, Inbox\tSub
        // is the last folder, so the next call answers NO.
        Assert.Equal("OK Inbox\tSub", bridge.Ask("folder selectnext"));
        Assert.Matches("^OK [0-9A-F]{48}$", bridge.Ask("folder uid"));
        Assert.Equal("OK IPF.Note", bridge.Ask("folder type"));
        Assert.Equal("OK 1", bridge.Ask("folder itemcount"));
        Assert.Equal("NO", bridge.Ask("folder selectnext"));
        Assert.StartsWith("BAD Folder not found", bridge.Ask("folder select Outbox"));
    }

    [Fact]
    public void ItemReading_IdTypeMetadataHeaderAndMime()
    {
        using var bridge = Open(MakePst());
        Assert.Equal("OK", bridge.Ask("folder select Inbox"));
        string id = bridge.Ask("item selectnext");
        Assert.Matches("^OK [0-9A-F]+$", id);
        Assert.Equal(id, bridge.Ask("item uid"));
        Assert.Equal("OK IPM.Note", bridge.Ask("item type"));
        var metadata = bridge.AskLines("item metadata");
        Assert.Contains("PR_SUBJECT=Hello 1", metadata);
        // id[3..] strips "OK ", so the entry ID property equals the hex uid that item selectnext
        // returned.
        Assert.Contains("PR_ENTRYID=" + id[3..], metadata);
        string header = bridge.AskBytes("item smtpheader");
        Assert.Contains("Message-ID: <1@example.com>", header);
        Assert.Contains("Content-Type: text/plain; charset=utf-8", header);
        Assert.Contains("Body 1", bridge.AskBytes("item mime"));
        // Inbox holds two items, so the second selectnext gives a different uid and the third
        // answers NO.
        Assert.NotEqual(id, bridge.Ask("item selectnext"));
        Assert.Equal("NO", bridge.Ask("item selectnext"));
    }

    [Fact]
    public void WritingPst_ReadsBackAfterReopening()
    {
        string path = MakePst();
        using (var bridge = Start("Append"))
        {
            // Append opens the existing store made by MakePst and adds to it; the path is sent
            // unquoted here.
            Assert.Equal("OK", bridge.Ask($"file open {path}"));
            Assert.Equal("OK", bridge.Ask("folder add Inbox\\Sub\\Deeper"));
            AddItem(bridge, Eml(5), "PR_MESSAGE_FLAGS=1", "PR_CREATION_TIME=2023-05-06 07:08:09");
            // A folder added without items is listed only once it holds an item, which is why the
            // select follows AddItem.
            Assert.Equal("OK", bridge.Ask("folder select Inbox\\Sub\\Deeper")); // listed once it holds an item
            Assert.Equal("OK", bridge.Ask("file close"));
        }
        using var reader = Open(path);
        Assert.Equal(["Inbox", "Inbox\tSub", "Inbox\tSub\tDeeper"], reader.AskLines("folder list"));
        Assert.Equal("OK", reader.Ask("folder select \"Inbox\tSub\tDeeper\""));
        Assert.StartsWith("OK ", reader.Ask("item selectnext"));
        var metadata = reader.AskLines("item metadata");
        Assert.Contains("PR_SUBJECT=Hello 5", metadata);
        Assert.Contains("PR_MESSAGE_FLAGS=1", metadata);
        // The creation time comes back in the same "yyyy-MM-dd HH:mm:ss" form that was written.
        Assert.Contains("PR_CREATION_TIME=2023-05-06 07:08:09", metadata);
    }

    [Fact]
    public void WritingMsg_ReadsBackAfterReopening()
    {
        using var bridge = Open(MakeMsg());
        // A .msg has no folder tree, so folder list answers NO, while item selectnext still works
        // with the fixed uid XXX.
        Assert.Equal("NO", bridge.Ask("folder list"));
        Assert.Equal("OK XXX", bridge.Ask("item selectnext"));
        Assert.Equal("OK IPM.Note", bridge.Ask("item type"));
        var metadata = bridge.AskLines("item metadata");
        Assert.Contains("PR_SUBJECT=Hello 4", metadata);
        Assert.Contains("PR_MESSAGE_FLAGS=1", metadata);
        Assert.Contains("Body 4", bridge.AskBytes("item mime"));
        Assert.Equal("NO", bridge.Ask("item selectnext"));
    }

    [Fact]
    public void ListAll_ComparesCountsForEachFolder()
    {
        using var bridge = Open(MakePst());
        // Empty is left out, and each folder gives a blank line, its backslash path and its stored
        // and counted item totals.
        Assert.Equal(["", "Inbox", "Folder item count: 2", "Calculated item count: 2",
                      "", "Inbox\\Sub", "Folder item count: 1", "Calculated item count: 1", ""], ListAll(bridge));
    }

    static List<string> ListAll(Bridge bridge)
    {
        // The raw line carries ID 1, and listall streams free-form lines until "1 OK", so they are
        // collected here rather than through Ask.
        bridge.WriteLine("1 file listall");
        var lines = new List<string>();
        for (string line; (line = bridge.ReadLine()) != "1 OK";) lines.Add(line);
        return lines;
    }

    [Fact]
    public void Options_BadNamesAndValuesAreReportedTogether()
    {
        using var bridge = new Bridge();
        // Every bad option in the batch is reported in one BAD reply, joined by "; ", in the order
        // sent. "a=b=c" fails because it has two equals signs.
        Assert.Equal("1 BAD \"colour\" is not a valid option; \"Sideways\" is not a valid value for filemode; " +
                     "\"maybe\" is not a valid value for includehiddenfolders; Option must contain exactly one equals ('=') character",
                     bridge.Send("app setoptions 4", "colour=red", "filemode=Sideways", "includehiddenfolders=maybe", "a=b=c"));
        // A count of 0 is refused at once, so no option lines are read after it.
        Assert.StartsWith("BAD \"0\" is not a positive integer", bridge.Ask("app setoptions 0"));
    }

    [Fact]
    public void CommandLines_CountsNamesQuotesAndComments()
    {
        using var bridge = new Bridge();
        Assert.Equal("BAD The file close command requires exactly 0 parameter(s)", bridge.Ask("file close now"));
        // An unquoted space splits the argument into two parameters, which the command lines
        // refuse.
        Assert.Equal("BAD OBridge command lines can only have 1 parameter", bridge.Ask("folder select In box"));
        Assert.Equal("BAD disk is not a valid command-line object", bridge.Ask("disk open"));
        Assert.Equal("BAD shred is not a valid File command", bridge.Ask("file shred"));
        Assert.Equal("BAD x is not a valid File command", bridge.Ask("file x"));
        Assert.Equal("BAD Command lines must have an ID, Object and Command", bridge.Ask("file"));
        // An empty quoted parameter counts as none, so a command that takes no parameters accepts
        // it.
        Assert.Equal("OK", bridge.Ask("file close \"\""));
        // Blank lines and lines starting with "//" get no reply; if they did, the next Ask would
        // read that reply instead of its own OK.
        bridge.WriteLine("");
        bridge.WriteLine("// comment");
        Assert.Equal("OK", bridge.Ask("file close"));
    }

    [Fact]
    public void QuotedPathWithSpaces_CreatesAndOpens()
    {
        string path = Path.Combine(_dir, "my mail", "a b.pst");
        using var bridge = Start("Create", "includeemptyfolders=true");
        Assert.Equal("OK", bridge.Ask($"file open \"{path}\""));
        Assert.Equal("OK", bridge.Ask("folder add \"Old mail\""));
        Assert.Equal(["Old mail"], bridge.AskLines("folder list"));
        Assert.True(File.Exists(path));
    }

    [Fact]
    public void FileModes_RefuseWhatTheyCannotDo()
    {
        string pst = MakePst();
        string msg = MakeMsg();
        using var bridge = Open(pst);
        // In Read mode, folder add answers NO. item add still takes the bytes, but item save is
        // refused because nothing is open for editing.
        Assert.Equal("NO", bridge.Ask("folder add New"));
        Assert.Equal("OK", bridge.Ask("folder select Inbox"));
        Assert.Equal("1 OK", bridge.SendBytes("item add 3", "a\r\n"u8.ToArray()));
        Assert.Equal("BAD No file is open for editing", bridge.Ask("item save"));
        // A folder path has no extension, so the refusal names the empty extension "".
        Assert.StartsWith("BAD \"\" files are not supported", bridge.Ask($"file open {_dir}"));
        Assert.Equal("1 OK", bridge.Send("app setoptions 1", "filemode=Create"));
        Assert.StartsWith("BAD The file already exists", bridge.Ask($"file open {pst}"));
        Assert.StartsWith("BAD The file already exists", bridge.Ask($"file open {msg}"));
        Assert.Equal("1 OK", bridge.Send("app setoptions 1", "filemode=Append"));
        // The .ost path here was never created, yet Append refuses it on the extension alone,
        // before looking for the file.
        Assert.Equal("BAD .ost files can only be opened in Read mode", bridge.Ask($"file open {Path.ChangeExtension(pst, "ost")}"));
    }

    [Fact]
    public void MsgWriting_RefusesBadMetadataAndASecondSave()
    {
        using var bridge = Start("Create");
        Assert.Equal("OK", bridge.Ask($"file open {Path.Combine(_dir, "one.msg")}"));
        // addmetadata before item add is refused, since there is no new item to attach it to.
        Assert.Equal("BAD There is no new item", bridge.Ask("item addmetadata 1"));
        byte[] content = Encoding.UTF8.GetBytes(Eml(1));
        Assert.Equal("1 OK", bridge.SendBytes($"item add {content.Length}", content));
        Assert.Equal("1 OK", bridge.Send("item addmetadata 2", "PR_NOPE=1", "PR_MESSAGE_FLAGS=x"));
        // Metadata is checked only at save, and an unknown name and an unparsable value are
        // reported together.
        Assert.Equal("BAD MAPI property not recognized: PR_NOPE; Value for PR_MESSAGE_FLAGS cannot be parsed: x", bridge.Ask("item save"));
        Assert.Equal("1 OK", bridge.Send("item addmetadata 1", "PR_MESSAGE_FLAGS=1"));
        // After the failed save, one more valid addmetadata lets the same item save.
        Assert.Equal("OK", bridge.Ask("item save"));
        Assert.Equal("1 OK", bridge.SendBytes($"item add {content.Length}", content));
        // A .msg takes one item; after it is saved, a second save is refused.
        Assert.Equal("BAD No file is open for editing", bridge.Ask("item save"));
    }

    [Fact]
    public void Selection_IsNeededBeforeReading()
    {
        using var bridge = Open(MakePst());
        // Folder and item commands need a prior folder select or item selectnext; opening a store
        // selects nothing.
        Assert.Equal("BAD No folder is selected", bridge.Ask("folder uid"));
        Assert.Equal("BAD No folder is selected", bridge.Ask("item selectnext"));
        Assert.Equal("BAD No item is selected", bridge.Ask("item mime"));
    }

    [Fact]
    public void CorruptMessage_IsReportedOnceAndPassedOver()
    {
        using var bridge = Open(MakeOlm(("Inbox/1.eml", "\0\0\0"), ("Inbox/2.eml", Eml(2)), ("Inbox/3.eml", Eml(3))));
        // The unreadable first entry is reported once by number and skipped. Both counts stay 3,
        // so the calculated count still includes it.
        Assert.Equal(["", "Inbox", "Folder item count: 3", "Unable to retrieve item #1 from folder: Inbox",
                      "Calculated item count: 3", ""], ListAll(bridge));
    }
}
