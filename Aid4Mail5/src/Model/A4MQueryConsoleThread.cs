using System.Diagnostics;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Starts the helper process and reads its output on background threads for
    /// A4MQueryConsoleModel, whose process is kept in its own field.
    /// </summary>
    class A4MQueryConsoleThread : A4MConsoleThread
    {
        private A4MQueryConsoleModel _a4MQueryConsoleModel;
        private bool _force64Console;

        public A4MQueryConsoleThread(A4MQueryConsoleModel a4MQueryConsoleModel, bool force64Console)
            : base(null, a4MQueryConsoleModel.ProcessConsoleEvent)
        {
            _a4MQueryConsoleModel = a4MQueryConsoleModel;
            _force64Console = force64Console;
        }

        protected override Process ConsoleProcess
        {
            get { return _a4MQueryConsoleModel._processA4MQueryConsole; }
            set { _a4MQueryConsoleModel._processA4MQueryConsole = value; }
        }

        /// <summary>
        /// Returns false when a process is already attached or the executable cannot be started.
        /// </summary>
        public bool Init()
        {
            return Init(_force64Console);
        }
    }
}
