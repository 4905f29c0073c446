// Stand-in for the RSG promise library (IPromise, Promise): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;

namespace RSG
{
    // A promise with no value: what Then(Action<T>) returns, so a Catch can follow.
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);

        IPromise Then(Action<T> onResolved, Action<Exception> onRejected);

        // Chains: the returned promise settles as the promise returned by onResolved does.
        IPromise<TOut> Then<TOut>(Func<T, IPromise<TOut>> onResolved);
    }

    // Handlers run synchronously on the thread that settles the promise (the loop thread for RestClient),
    // or at once when it is already settled. A throw in a handler rejects the next promise; a rejection skips
    // the Then links that have no rejection handler and reaches the next Catch.
    public class Promise<T> : IPromise<T>
    {
        enum State
        {
            Pending,
            Resolved,
            Rejected
        }

        State state = State.Pending;
        T value;
        Exception error;
        List<System.Action> waiting = new List<System.Action>();

        public void Resolve(T value)
        {
            if (state != State.Pending)
            {
                return;
            }
            this.value = value;
            state = State.Resolved;
            Flush();
        }

        public void Reject(Exception ex)
        {
            if (state != State.Pending)
            {
                return;
            }
            error = ex;
            state = State.Rejected;
            Flush();
        }

        void Flush()
        {
            List<System.Action> handlers = waiting;
            waiting = new List<System.Action>();
            foreach (System.Action handler in handlers)
            {
                handler();
            }
        }

        // Runs exactly one of the two once settled.
        void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            System.Action run = () =>
            {
                if (state == State.Resolved)
                {
                    onResolved(value);
                }
                else
                {
                    onRejected(error);
                }
            };
            if (state == State.Pending)
            {
                waiting.Add(run);
            }
            else
            {
                run();
            }
        }

        public IPromise Then(Action<T> onResolved)
        {
            return Then(onResolved, null);
        }

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Subscribe(
                v => Guard(next, () => onResolved(v)),
                ex =>
                {
                    if (onRejected != null)
                    {
                        Guard(next, () => onRejected(ex));
                    }
                    else
                    {
                        next.Reject(ex);
                    }
                });
            return next;
        }

        public IPromise<TOut> Then<TOut>(Func<T, IPromise<TOut>> onResolved)
        {
            var next = new Promise<TOut>();
            Subscribe(
                v =>
                {
                    IPromise<TOut> inner;
                    try
                    {
                        inner = onResolved(v);
                    }
                    catch (Exception ex)
                    {
                        next.Reject(ex);
                        return;
                    }
                    if (inner == null)
                    {
                        next.Reject(new NullReferenceException("Then handler returned a null promise"));
                        return;
                    }
                    inner.Then(r => next.Resolve(r), ex => next.Reject(ex));
                },
                next.Reject);
            return next;
        }

        // Runs a handler; resolves next when it returns, rejects next when it throws.
        static void Guard(Promise next, System.Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                next.Reject(ex);
                return;
            }
            next.Resolve();
        }
    }

    public class Promise : Promise<object>, IPromise
    {
        public void Resolve()
        {
            Resolve(null);
        }

        IPromise IPromise.Catch(Action<Exception> onRejected)
        {
            return Then(v => { }, onRejected);
        }
    }
}
