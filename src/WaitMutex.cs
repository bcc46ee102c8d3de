using System;
using System.Threading;

namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// Holds a named mutex from construction until Dispose.
    /// </summary>
    public class WaitMutex : IDisposable {
        private Mutex m_Mutex;

        public WaitMutex(string inName) {
            m_Mutex = new Mutex(false, inName);
            m_Mutex.WaitOne();
        }

        public void Dispose() {
            m_Mutex.ReleaseMutex();
            m_Mutex.Close();
        }
    }
}
