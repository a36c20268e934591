/*
 * Event data holding a success flag, a message and a YesNoChoice value, each set once by the
 * constructor and exposed through read-only getters, so handlers cannot change what the sender
 * reported.
 */
using System;

namespace App.Claims;

public sealed class PinResultEventArgs : EventArgs
{
    private readonly bool success;
    private readonly string message;
    private readonly YesNoChoice pinType;

    /// <summary>
    /// No argument is checked; a null message is stored and returned by Message as is.
    /// </summary>
    public PinResultEventArgs(bool success, string message, YesNoChoice pinType)
    {
        this.success = success;
        this.message = message;
        this.pinType = pinType;
    }

    public bool Success
    {
        get
        {
            return this.success;
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
    }

    public YesNoChoice PinType
    {
        get
        {
            return this.pinType;
        }
    }
}
