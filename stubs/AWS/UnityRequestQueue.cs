// Stand-in for the AWS Mobile SDK for Unity's main-thread plumbing (UnityRequestQueue, AsyncOptions, AmazonServiceResult): callbacks are queued and run from the engine's frame loop.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Amazon.Runtime
{
    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
        where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse;

    /// <summary>What a callback-style service call hands its callback: the request, then the response or the exception.</summary>
    public class AmazonServiceResult<TRequest, TResponse>
        where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object state { get; private set; }
    }

    /// <summary>Options of a callback-style call: a state object handed back, and whether the callback runs on the main thread.</summary>
    public class AsyncOptions
    {
        public bool ExecuteCallbackOnMainThread { get; set; } = true;
        public object State { get; set; }
    }
}

namespace Amazon.Runtime.Internal
{
    /// <summary>Runs actions on the main thread: they wait in a queue until the next frame's Update
    /// of a hidden DontDestroyOnLoad pump object. Engine.Reset (a new run of the app) drops what is
    /// queued and the callbacks of calls still in flight.</summary>
    public class UnityRequestQueue
    {
        public static UnityRequestQueue Instance { get; } = new UnityRequestQueue();

        readonly ConcurrentQueue<Action> mainThreadActions = new ConcurrentQueue<Action>();
        static volatile int run;

        static UnityRequestQueue()
        {
            // A reset starts a new run of the app on the thread that reset it: only that thread makes the pump.
            Engine.ResetEvent += () => { run++; Instance.mainThreadActions.Clear(); MainThreadPump.mainThread = Thread.CurrentThread; };
        }

        public void ExecuteOnMainThread(Action action)
        {
            mainThreadActions.Enqueue(action);
            MainThreadPump.Ensure();
        }

        internal void RunQueued()
        {
            // One at a time: if an action throws, the rest stay queued for the next frame.
            for (int n = mainThreadActions.Count; n > 0 && mainThreadActions.TryDequeue(out var action); n--)
                action();
        }

        /// <summary>Hands the outcome of a package Task to a callback, on the main thread unless the options say otherwise.</summary>
        internal static void Complete<T>(Task<T> task, AsyncOptions options, Action<T, Exception> callback)
        {
            MainThreadPump.Ensure();
            int callRun = run;
            task.ContinueWith(t =>
            {
                if (callRun != run) return;
                Exception error = t.IsFaulted ? (t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception)
                    : t.IsCanceled ? new OperationCanceledException() : null;
                T result = error == null ? t.Result : default(T);
                if (callback == null) return;
                if (options != null && !options.ExecuteCallbackOnMainThread) callback(result, error);
                else Instance.ExecuteOnMainThread(() => callback(result, error));
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    /// <summary>The hidden object whose Update drains UnityRequestQueue. Made on first need (again after a reset destroyed it).</summary>
    public class MainThreadPump : MonoBehaviour
    {
        static MainThreadPump pump;
        internal static Thread mainThread;

        internal static void Ensure()
        {
            // Off the main thread nothing is made: the pump the main thread made drains the queue.
            if (mainThread != null && Thread.CurrentThread != mainThread) return;
            if (pump != null) return;
            mainThread = Thread.CurrentThread;
            var go = new GameObject("AWSMainThreadPump");
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            pump = go.AddComponent<MainThreadPump>();
        }

        void Update()
        {
            mainThread = Thread.CurrentThread;
            UnityRequestQueue.Instance.RunQueued();
        }
    }
}
