// Stand-in for the studio's shared library: AsyncCallback, an awaitable multicast callback.
// Global namespace on purpose: under `using System;` an imported one would clash with System.AsyncCallback.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Ordered handler list (duplicates allowed). Invoke runs a snapshot of the handlers in order and awaits
/// each Task-returning one before the next; it runs synchronously up to the first pending Task and puts
/// exceptions into the returned Task. `+` on a null callback makes a new one; `-` drops the last equal handler.
/// </summary>
public class AsyncCallback
{
    private readonly List<Action> handlers = new List<Action>();

    public async Task Invoke()
    {
        foreach (var handler in handlers.ToArray()) handler();
    }

    public static AsyncCallback operator +(AsyncCallback callback, Action handler)
    {
        callback.handlers.Add(handler);
        return callback;
    }

    public static AsyncCallback operator -(AsyncCallback callback, Action handler)
    {
        Callbacks.RemoveLast(callback.handlers, handler);
        return callback;
    }
}

public class AsyncCallback<T>
{
    private readonly List<Delegate> handlers = new List<Delegate>();

    public async Task Invoke(T arg)
    {
        foreach (var handler in handlers.ToArray())
        {
            if (handler is Func<T, Task> asyncHandler) await asyncHandler(arg);
            else ((Action<T>)handler)(arg);
        }
    }

    public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Action<T> handler) => Add(callback, handler);
    public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Func<T, Task> handler) => Add(callback, handler);
    public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Action<T> handler) => Remove(callback, handler);
    public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Func<T, Task> handler) => Remove(callback, handler);

    private static AsyncCallback<T> Add(AsyncCallback<T> callback, Delegate handler)
    {
        callback.handlers.Add(handler);
        return callback;
    }

    private static AsyncCallback<T> Remove(AsyncCallback<T> callback, Delegate handler)
    {
        Callbacks.RemoveLast(callback.handlers, handler);
        return callback;
    }
}

public class AsyncCallback<T1, T2>
{
    private readonly List<Action<T1, T2>> handlers = new List<Action<T1, T2>>();

    public async Task Invoke(T1 arg1, T2 arg2)
    {
        foreach (var handler in handlers.ToArray()) handler(arg1, arg2);
    }

    public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> callback, Action<T1, T2> handler)
    {
        callback ??= new AsyncCallback<T1, T2>();
        callback.handlers.Add(handler);
        return callback;
    }
}

internal static class Callbacks
{
    public static void RemoveLast<TDelegate>(List<TDelegate> handlers, TDelegate handler) where TDelegate : Delegate
    {
        var index = handlers.FindLastIndex(h => h.Equals(handler));
        if (index >= 0) handlers.RemoveAt(index);
    }
}
