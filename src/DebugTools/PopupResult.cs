using System;
using System.Collections.Generic;

namespace BeastBreaker.DebugTools
{
    /// <summary>
    /// The answer of a debug popup; Then callbacks run once the user answers. A closed popup drops
    /// its result unanswered.
    /// </summary>
    public class PopupResult<T>
    {
        private readonly List<Action<T>> callbacks = new List<Action<T>>();

        public PopupResult<T> Then(Action<T> callback)
        {
            callbacks.Add(callback);
            return this;
        }

        public void Resolve(T value)
        {
            foreach (var callback in callbacks)
            {
                callback(value);
            }
        }
    }
}
