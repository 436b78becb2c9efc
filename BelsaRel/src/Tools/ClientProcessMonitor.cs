using System;
using System.Threading;

namespace BelsaRel.Tools
{
    /// <summary>
    /// The client process, known only by the name of the mutex it holds
    /// </summary>
    public class ClientProcess
    {
        public string MutexName { get; set; }
    }

    /// <summary>
    /// Watches the client's named mutex. Start holds the calling thread until Stop; once the mutex
    /// has been seen and then is gone or abandoned, ClientProcessTerminated is raised.
    /// Nothing is watched while no mutex name is set.
    /// </summary>
    public class ClientProcessMonitor
    {
        private const int PollingInterval = 500; // milliseconds
        private readonly ManualResetEvent _stopRequested = new ManualResetEvent(false);
        private string _watchedMutexName;
        private bool _clientSeen;

        public ClientProcess ClientProcess { get; } = new ClientProcess();

        public event EventHandler ClientProcessTerminated;

        public void Start()
        {
            while (!_stopRequested.WaitOne(PollingInterval))
            {
                if (IsClientProcessTerminated())
                {
                    _clientSeen = false;
                    ClientProcessTerminated?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Stop()
        {
            _stopRequested.Set();
        }

        private bool IsClientProcessTerminated()
        {
            string mutexName = ClientProcess.MutexName;
            if (mutexName != _watchedMutexName)
            {
                _watchedMutexName = mutexName;
                _clientSeen = false;
            }
            if (string.IsNullOrEmpty(mutexName)) return false;
            if (!Mutex.TryOpenExisting(mutexName, out Mutex mutex)) return _clientSeen;
            _clientSeen = true;
            using (mutex)
            {
                try
                {
                    if (mutex.WaitOne(0)) mutex.ReleaseMutex();
                }
                catch (AbandonedMutexException)
                {
                    // The owner ended without releasing it, so the mutex is now held here.
                    mutex.ReleaseMutex();
                    return true;
                }
            }
            return false;
        }
    }
}
