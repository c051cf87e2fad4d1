// Stand-in for UniTask (not the original code): awaitable UniTask/UniTaskVoid with async method builders;
// Delay and WaitUntil are polled in the player loop (Engine.OnFrame), so continuations run on the loop thread.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal sealed class Promise
    {
        bool done;
        Exception error;
        Action continuation;

        internal bool IsCompleted => done;

        internal void SetResult() => Finish(null);

        internal void SetException(Exception e)
        {
            if (continuation == null) Engine.LogException(e); // nobody awaits it (yet): report it as UniTask does
            Finish(e);
        }

        void Finish(Exception e)
        {
            if (done) return;
            error = e;
            done = true;
            var c = continuation;
            continuation = null;
            c?.Invoke();
        }

        /// <summary>
        /// Continuations are chained and the outcome is kept after completion, so one promise here
        /// can be awaited any number of times; the real UniTask permits only a single await.
        /// </summary>
        internal void OnCompleted(Action c)
        {
            if (done) c();
            else continuation += c;
        }

        internal void GetResult()
        {
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Promise promise; // null: already completed

        internal UniTask(Promise p) { promise = p; }

        public Awaiter GetAwaiter() => new Awaiter(promise);

        static readonly List<(Func<bool> done, Promise promise)> polls = new List<(Func<bool>, Promise)>();

        static UniTask Poll(Func<bool> done)
        {
            var p = new Promise();
            polls.Add((done, p));
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
            Engine.OnReset -= polls.Clear;
            Engine.OnReset += polls.Clear;
            return new UniTask(p);
        }

        static void Update()
        {
            foreach (var item in polls.ToArray())
            {
                bool finished;
                try { finished = item.done(); }
                catch (Exception e) { polls.Remove(item); item.promise.SetException(e); continue; }
                if (!finished) continue;
                polls.Remove(item);
                item.promise.SetResult();
            }
        }

        /// <summary>
        /// Only scaled Time.deltaTime counting is offered here; the real Delay also takes
        /// ignoreTimeScale, a player-loop timing and a cancellation token.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay)
        {
            float left = millisecondsDelay / 1000f;
            return Poll(() => (left -= Time.deltaTime) <= 0);
        }

        /// <summary>
        /// The real WaitUntil also takes a player-loop timing and a cancellation token; this stub
        /// takes only the predicate and checks it once per Engine.OnFrame.
        /// </summary>
        public static UniTask WaitUntil(Func<bool> predicate) => Poll(predicate);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;
            internal Awaiter(Promise p) { promise = p; }
            public bool IsCompleted => promise == null || promise.IsCompleted;
            public void GetResult() => promise?.GetResult();
            public void OnCompleted(Action continuation) { if (promise == null) continuation(); else promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise promise;

        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => new UniTask(promise ??= new Promise());
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => (promise ??= new Promise()).SetResult();
        public void SetException(Exception exception) => (promise ??= new Promise()).SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            IAsyncStateMachine box = stateMachine;
            awaiter.OnCompleted(box.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            IAsyncStateMachine box = stateMachine;
            awaiter.UnsafeOnCompleted(box.MoveNext);
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }
        public void SetException(Exception exception) => Engine.LogException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine box = stateMachine;
            awaiter.OnCompleted(box.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine box = stateMachine;
            awaiter.UnsafeOnCompleted(box.MoveNext);
        }
    }
}
