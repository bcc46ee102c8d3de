/*
 * Lets a subclass register cleanup steps with AddRelease, which then run together when Dispose is
 * called.
 */
using System;
using System.Collections.Generic;

namespace lorrevia.com.Bridge.Common {
    public delegate void ReleaseMethod();

    /// <summary>
    /// Calls each registered release method once on Dispose, last registered first.
    /// </summary>
    public class DisposeBase : IDisposable {
        private List<ReleaseMethod> m_ReleaseMethods = new List<ReleaseMethod>();
        private bool m_Disposed;

        protected void AddRelease(ReleaseMethod inReleaseMethod) {
            m_ReleaseMethods.Add(inReleaseMethod);
        }

        public void Dispose() {
            // The flag is set before the loop, so a release method that calls Dispose again
            // returns at once instead of rerunning the list.
            if (m_Disposed) return;
            m_Disposed = true;
            // Reverse order releases a later step, which may depend on an earlier one, before that
            // earlier one.
            for (int aIndex = m_ReleaseMethods.Count - 1; aIndex >= 0; aIndex--) {
                m_ReleaseMethods[aIndex]();
            }
        }
    }
}
