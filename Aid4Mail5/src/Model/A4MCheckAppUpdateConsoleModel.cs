using System.Diagnostics;
using System.Threading;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Drives the helper console process that asks whether a newer version is out. One instance
    /// serves the automatic and the menu checks; Quit ends its process and the next Run starts
    /// another.
    /// </summary>
    public class A4MCheckAppUpdateConsoleModel : A4MSimpleConsoleModel
    {
        private static A4MCheckAppUpdateConsoleModel _a4MCheckAppUpdateConsoleModel = null;
        public CheckAppUpdateArgs _checkAppUpdateArgs = new CheckAppUpdateArgs();
        bool _gotCheckAppUpdate;

        public static A4MCheckAppUpdateConsoleModel Get()
        {
            if (_a4MCheckAppUpdateConsoleModel == null)
                _a4MCheckAppUpdateConsoleModel = new A4MCheckAppUpdateConsoleModel();
            return _a4MCheckAppUpdateConsoleModel;
        }

        private A4MCheckAppUpdateConsoleModel()
        {
        }

        protected override void OnReply(string json, string command)
        {
            if (command == A4MCommandValues.CommandCheckAppUpdate)
            {
                object checkAppUpdateArgs = new CheckAppUpdateArgs();
                NetJsonReader.ReadObject(json, ref checkAppUpdateArgs);
                _checkAppUpdateArgs = checkAppUpdateArgs as CheckAppUpdateArgs;
                _gotCheckAppUpdate = true;
            }
        }
        /// <summary>
        /// Sends this build's version and waits about 5 s (500 polls of 10 ms) for the answer,
        /// pumping UI messages meanwhile; returns null on timeout, on exit or when no process is
        /// running. IsBusy stays set during the wait, so a check that starts meanwhile is skipped.
        /// </summary>
        public CheckAppUpdateArgs CheckAppUpdate()
        {
            if (!_isA4MConsoleProcessRunning)
                return null;

            IsBusy = true;
            _gotCheckAppUpdate = false;
            NetJsonWriter netJsonWriter = new NetJsonWriter(new A4MCommandCheckAppUpdate()
            {
                Command = A4MCommandValues.CommandCheckAppUpdate,
                GuiVersion = FileVersionInfo.GetVersionInfo(App.A4M5GuiExeName).FileVersion
            });
            WriteLineIntoUTF8StandardInput(netJsonWriter.BuildJson());

            for (int attempts = 0; attempts < 500 && !_isA4MConsoleProcessExited; attempts++)
            {
                if (_gotCheckAppUpdate)
                {
                    IsBusy = false;
                    return _checkAppUpdateArgs;
                }
                App.DoEvents();
                Thread.Sleep(10);
            }
            IsBusy = false;
            return null;
        }
    }
}
