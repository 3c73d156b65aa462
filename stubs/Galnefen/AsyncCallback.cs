// Stand-in for the studio's shared library: AsyncCallback, an awaitable multicast callback.
// Global namespace on purpose: under `using System;` an imported one would clash with System.AsyncCallback.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Ordered handler list (duplicates allowed). Invoke runs a snapshot of the handlers in order and awaits
/// each Task-returning one before the next; it runs synchronously up to the first pending Task and puts
/// exceptions into the returned Task.
/// </summary>
public class AsyncCallback
{
    private readonly List<Delegate> handlers = new List<Delegate>();

    public async Task Invoke()
    {
        foreach (var handler in handlers.ToArray())
        {
            if (handler is Func<Task> asyncHandler)
            {
                var task = asyncHandler();
                if (task != null) await task;
            }
            else
            {
                ((Action)handler)();
            }
        }
    }

    public static AsyncCallback operator +(AsyncCallback callback, Action handler) => Callbacks.Add(callback, handler);
    public static AsyncCallback operator -(AsyncCallback callback, Action handler) => Callbacks.Remove(callback, handler);

    internal List<Delegate> list => handlers;
}

public class AsyncCallback<T>
{
    private readonly List<Delegate> handlers = new List<Delegate>();

    public async Task Invoke(T arg)
    {
        foreach (var handler in handlers.ToArray())
        {
            if (handler is Func<T, Task> asyncHandler)
            {
                var task = asyncHandler(arg);
                if (task != null) await task;
            }
            else
            {
                ((Action<T>)handler)(arg);
            }
        }
    }

    public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Action<T> handler) => Callbacks.Add(callback, handler);
    public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Func<T, Task> handler) => Callbacks.Add(callback, handler);
    public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Action<T> handler) => Callbacks.Remove(callback, handler);
    public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Func<T, Task> handler) => Callbacks.Remove(callback, handler);

    internal List<Delegate> list => handlers;
}

public class AsyncCallback<T1, T2>
{
    private readonly List<Delegate> handlers = new List<Delegate>();

    public async Task Invoke(T1 arg1, T2 arg2)
    {
        foreach (var handler in handlers.ToArray())
        {
            if (handler is Func<T1, T2, Task> asyncHandler)
            {
                var task = asyncHandler(arg1, arg2);
                if (task != null) await task;
            }
            else
            {
                ((Action<T1, T2>)handler)(arg1, arg2);
            }
        }
    }

    public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> callback, Action<T1, T2> handler) => Callbacks.Add(callback, handler);

    internal List<Delegate> list => handlers;
}

/// <summary>Shared add/remove rules: a null callback becomes a new one; `-` drops the last equal handler.</summary>
internal static class Callbacks
{
    public static AsyncCallback Add(AsyncCallback callback, Delegate handler)
    {
        callback ??= new AsyncCallback();
        if (handler != null) callback.list.Add(handler);
        return callback;
    }

    public static AsyncCallback<T> Add<T>(AsyncCallback<T> callback, Delegate handler)
    {
        callback ??= new AsyncCallback<T>();
        if (handler != null) callback.list.Add(handler);
        return callback;
    }

    public static AsyncCallback<T1, T2> Add<T1, T2>(AsyncCallback<T1, T2> callback, Delegate handler)
    {
        callback ??= new AsyncCallback<T1, T2>();
        if (handler != null) callback.list.Add(handler);
        return callback;
    }

    public static AsyncCallback Remove(AsyncCallback callback, Delegate handler)
    {
        if (callback != null) RemoveLast(callback.list, handler);
        return callback;
    }

    public static AsyncCallback<T> Remove<T>(AsyncCallback<T> callback, Delegate handler)
    {
        if (callback != null) RemoveLast(callback.list, handler);
        return callback;
    }

    private static void RemoveLast(List<Delegate> handlers, Delegate handler)
    {
        var index = handlers.FindLastIndex(h => h.Equals(handler));
        if (index >= 0) handlers.RemoveAt(index);
    }
}
