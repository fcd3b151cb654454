// Stand-in for the host's automation helpers (torneTec.Common.Automation): STA marshalling and the automation flag.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace torneTec.Common.Automation
{
    /// <summary>Runs automation calls that arrive on a non-STA thread on an STA thread.</summary>
    public class STAInvoker
    {
        public delegate T STACallWrapper<T>();
        public delegate TResult STACallWrapper<TResult, TArg>(TArg arg);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T>(T arg);
        public delegate void STACallWrapperVoid<T1, T2>(T1 arg1, T2 arg2);

        /// <summary>True on a thread whose apartment is not STA.</summary>
        public bool InvokeRequired
        {
            get { return Thread.CurrentThread.GetApartmentState() != ApartmentState.STA; }
        }

        public T Call<T>(STACallWrapper<T> function)
        {
            T result = default(T);
            RunOnSta(() => result = function());
            return result;
        }

        public TResult Call<TResult, TArg>(STACallWrapper<TResult, TArg> function, TArg arg)
        {
            TResult result = default(TResult);
            RunOnSta(() => result = function(arg));
            return result;
        }

        public void Call(STACallWrapperVoid function)
        {
            RunOnSta(() => function());
        }

        public void Call<T>(STACallWrapperVoid<T> function, T arg)
        {
            RunOnSta(() => function(arg));
        }

        public void Call<T1, T2>(STACallWrapperVoid<T1, T2> function, T1 arg1, T2 arg2)
        {
            RunOnSta(() => function(arg1, arg2));
        }

        private static void RunOnSta(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }

    /// <summary>Marks the calls on this thread as automation calls while it is not disposed.</summary>
    public class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int depth;
        private bool counted;

        public AutomationFlag(bool isAutomated)
        {
            if (isAutomated)
            {
                depth++;
                counted = true;
            }
        }

        public static bool IsAutomated
        {
            get { return depth > 0; }
        }

        public void Dispose()
        {
            if (counted)
            {
                depth--;
                counted = false;
            }
        }
    }
}
