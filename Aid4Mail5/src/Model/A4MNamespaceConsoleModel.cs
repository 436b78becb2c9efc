using System.Threading;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Drives one helper console process that lists the namespaces of an IMAP account; it follows
    /// the same protocol as the folder tree model.
    /// </summary>
    public class A4MNamespaceConsoleModel : A4MSimpleConsoleModel
    {
        public GetNamespaceArgs _getNamespaceArgs = new GetNamespaceArgs();
        bool _gotNamespace;
        bool _gotSetCacheTempRoot;
        public SetCacheTempRootArgs _setCacheTempRootArgs = new SetCacheTempRootArgs();

        protected override void OnReply(string json, string command)
        {
            switch (command)
            {
                case A4MCommandValues.CommandGetNamespace:
                    object getNamespaceArgs = new GetNamespaceArgs();
                    // A reply that fails to parse still ends the wait, and the caller receives
                    // null.
                    _getNamespaceArgs = NetJsonReader.ReadObject(json, ref getNamespaceArgs) ? getNamespaceArgs as GetNamespaceArgs : null;
                    _gotNamespace = true;
                    break;
                case A4MCommandValues.CommandSetCacheTempRoot:
                    object setCacheTempRootArgs = new SetCacheTempRootArgs();
                    NetJsonReader.ReadObject(json, ref setCacheTempRootArgs);
                    _setCacheTempRootArgs = setCacheTempRootArgs as SetCacheTempRootArgs;
                    _gotSetCacheTempRoot = true;
                    break;
            }
        }
        /// <summary>
        /// Also releases a GetNamespace caller, since no reply comes after the exit.
        /// </summary>
        protected override void OnExited()
        {
            _gotNamespace = true;
        }
        /// <summary>
        /// Sends one namespace request for the IMAP account file and blocks until a reply or the
        /// process exit; returns null when no process is running and throws ExceptionEx with the
        /// exit code when the helper exited with an error.
        /// </summary>
        public GetNamespaceArgs GetNamespace(string imapFile)
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            IsBusy = true;
            _gotNamespace = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandGetNamespace()
            {
                Command = A4MCommandValues.CommandGetNamespace,
                Location = imapFile
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            // No timeout: the wait ends on the reply or the exit notice.
            while (!_gotNamespace)
            {
                Thread.Sleep(10);
            }
            IsBusy = false;
            if (ExitCode != 0)
                throw new ExceptionEx(ExitCode);
            return _getNamespaceArgs;
        }
        /// <summary>
        /// Waits at most about one second (100 polls of 10 ms) and returns null on timeout.
        /// </summary>
        public SetCacheTempRootArgs SetCacheTempRoot(string cacheFolder, string tempFolder)
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            _gotSetCacheTempRoot = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandSetCacheTempRoot()
            {
                Command = A4MCommandValues.CommandSetCacheTempRoot,
                CacheFolder = cacheFolder,
                TempFolder = tempFolder
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            for (int attempts = 0; attempts < 100; attempts++)
            {
                if (_gotSetCacheTempRoot)
                    return _setCacheTempRootArgs;
                Thread.Sleep(10);
            }
            return null;
        }
    }
}
