// Stand-in for the host's reentrancy lock (torneTec.ControlDesk.ReentrancyLib.Sync).
using System;
using System.Threading;

namespace torneTec.ControlDesk.ReentrancyLib.Sync
{
    public static class ReentrancyLock
    {
        private static readonly object toolAutomationLock = new object();

        /// <summary>A re-entrant lock, held until the result is disposed.</summary>
        public static IDisposable GetToolautomationLock()
        {
            Monitor.Enter(toolAutomationLock);
            return new Releaser();
        }

        private sealed class Releaser : IDisposable
        {
            private bool held = true;

            public void Dispose()
            {
                if (held)
                {
                    held = false;
                    Monitor.Exit(toolAutomationLock);
                }
            }
        }
    }
}
