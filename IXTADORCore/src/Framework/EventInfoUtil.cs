/*
 * Subscribes handlers that reach their target only through a weak reference, so the subscription
 * does not keep the target alive. On every event the handler checks the target: while it lives the
 * action is called with it, and once it has been collected the handler unsubscribes itself from
 * the source through the same EventInfo. Each method returns the Scope that info.Subscribe
 * produces.
 */
using System;

namespace ValbeLia.IxtadorCore.Framework
{
    public static class EventInfoUtil
    {
        public static Scope WeakSubscribe<TSource, TTarget>(this EventInfo<TSource, EventHandler> info, TSource source, TTarget target, Action<TTarget, Object, EventArgs> action) where TTarget : class
        {
            WeakReference weakTarget = new WeakReference(target, false);

            // The handler is declared before it is assigned so the lambda can refer to itself when
            // removing its own subscription.
            EventHandler handler = null;
            handler = (s, e) =>
            {
                TTarget t = (TTarget)weakTarget.Target;
                if (t != null)
                {
                    // The action receives the target as a parameter; if the action captured the
                    // target itself, the handler would hold a strong reference and the target
                    // would never be collected.
                    action(t, s, e);
                }
                else
                {
                    // Removal happens only when an event fires after collection, so until then the
                    // handler stays attached to the source.
                    info.RemoveHandler(source, handler);
                }
            };
            return info.Subscribe(source, handler);
        }

        public static Scope WeakSubscribe<TSource, TTarget, TEventArgs>(this EventInfo<TSource, EventHandler<TEventArgs>> info, TSource source, TTarget target, Action<TTarget, Object, TEventArgs> action)
            where TTarget : class
            where TEventArgs : EventArgs
        {
            WeakReference weakTarget = new WeakReference(target, false);

            EventHandler<TEventArgs> handler = null;
            handler = (s, e) =>
            {
                TTarget t = (TTarget)weakTarget.Target;
                if (t != null)
                {
                    action(t, s, e);
                }
                else
                {
                    info.RemoveHandler(source, handler);
                }
            };
            return info.Subscribe(source, handler);
        }

        public static Scope WeakSubscribe<TSource, TTarget, TArg>(this EventInfo<TSource, Action<TArg>> info, TSource source, TTarget target, Action<TTarget, TArg> action)
            where TSource : class
            where TTarget : class
        {
            WeakReference weakTarget = new WeakReference(target, false);

            Action<TArg> handler = null;
            handler = (e) =>
            {
                TTarget t = (TTarget)weakTarget.Target;
                if (t != null)
                {
                    action(t, e);
                }
                else
                {
                    info.RemoveHandler(source, handler);
                }
            };
            return info.Subscribe(source, handler);
        }

        public static Scope WeakSubscribeExperimental<TSource, TArg>(this EventInfo<TSource, Action<TSource,TArg>> info, TSource source, Action<TSource,TArg> action)
            where TSource : class
        {
            // The delegate is split into its target object and its method so that only the target
            // is held weakly, and the method is then invoked on it by reflection.
            object target = action.Target;
            var m = action.Method;

            WeakReference weakTarget = new WeakReference(target, false);

            Action<TSource,TArg> handler = null;
            handler = (s,e) =>
            {
                object liveTarget = weakTarget.Target;
                if (liveTarget != null)
                {
                    object[] parameters = { s, e };
                    m.Invoke(liveTarget, parameters);
                }
                else
                {
                    info.RemoveHandler(source, handler);
                }
            };
            return info.Subscribe(source, handler);
        }
    }
}
