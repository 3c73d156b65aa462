using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.DebugTools
{
    /// <summary>
    /// The answer of a debug popup; Then callbacks run once the user answers, never if cancelled.
    /// </summary>
    public class PopupResult<T>
    {
        private readonly List<Action<T>> callbacks = new List<Action<T>>();

        public bool isResolved { get; private set; }
        public bool isCancelled { get; private set; }
        public T value { get; private set; }

        public PopupResult<T> Then(Action<T> callback)
        {
            if (callback == null || isCancelled)
            {
                return this;
            }

            if (isResolved)
            {
                Run(callback);
            }
            else
            {
                callbacks.Add(callback);
            }
            return this;
        }

        public void Resolve(T value)
        {
            if (isResolved || isCancelled)
            {
                return;
            }

            this.value = value;
            isResolved = true;
            var toRun = callbacks.ToArray();
            callbacks.Clear();
            foreach (var callback in toRun)
            {
                Run(callback);
            }
        }

        public void Cancel()
        {
            if (!isResolved)
            {
                isCancelled = true;
                callbacks.Clear();
            }
        }

        private void Run(Action<T> callback)
        {
            try
            {
                callback(value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
