using System;
using System.Threading;

namespace Aid4Mail5.Model
{
    /// <summary>
    /// Runs the readers of a helper console's standard error and output, each on its own
    /// background thread so they never keep the application alive.
    /// </summary>
    abstract class BaseThread
    {
        public abstract void RunThreadError();
        public abstract void RunThreadOutput();

        public void StartThreadError()
        {
            new Thread(RunThreadError) { IsBackground = true }.Start();
        }

        public void StartThreadOutput()
        {
            new Thread(RunThreadOutput) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// Passed with the exit notice of a helper console process.
    /// </summary>
    public class EventThreadBase : EventArgs
    {
        public int ExitCode { get; set; }
    }
}
