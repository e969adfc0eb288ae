/*
 * Carries an error's text, an optional exception and a fatal flag to event handlers, putting a
 * stock unknown-error text in place of a blank message.
 */
using System;
using System.Windows;

namespace tordaVel.Player;

public class ErrorEventArgs : EventArgs
{
    public ErrorEventArgs(string message, Exception exception = null, bool isFatal = false)
    {
        // Example: "  Disk full " is stored as "Disk full".
        Message = !string.IsNullOrWhiteSpace(message) ? message.Trim() : Strings.UnknownErrorMessage;
        Exception = exception;
        IsFatal = isFatal;
    }

    public ErrorEventArgs(string message) : this(message, null)
    {
    }

    public string Message { get; }
    public Exception Exception { get; }
    public bool IsFatal { get; }
}
