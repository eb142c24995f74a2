using System;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// One event of TSource, given by its add and remove accessors, so that a handler can be
    /// attached to any source and detached again through the returned scope.
    /// </summary>
    public class EventInfo<TSource, THandler>
    {
        private readonly Action<TSource, THandler> addHandler;
        private readonly Action<TSource, THandler> removeHandler;

        public EventInfo(Action<TSource, THandler> addHandler, Action<TSource, THandler> removeHandler)
        {
            this.addHandler = addHandler ?? throw new ArgumentNullException(nameof(addHandler));
            this.removeHandler = removeHandler ?? throw new ArgumentNullException(nameof(removeHandler));
        }

        public Scope Subscribe(TSource source, THandler handler)
        {
            addHandler(source, handler);
            return Scope.Create(() => removeHandler(source, handler));
        }

        public void RemoveHandler(TSource source, THandler handler)
        {
            removeHandler(source, handler);
        }
    }
}
