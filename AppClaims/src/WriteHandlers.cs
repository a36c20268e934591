/*
 * Pairs a callback that writes an item to a stream with a callback that receives that item and an
 * exception.
 */
using System;
using System.IO;

namespace App.Claims;

internal sealed class WriteHandlers<T>
{

    public WriteHandlers(Action<T, Stream> writeAction, Action<T, System.Exception> errorAction)
    {
        this.WriteAction = writeAction;
        this.ErrorAction = errorAction;
    }
    public Action<T, Stream> WriteAction { get; }

    public Action<T, System.Exception> ErrorAction { get; }
}
