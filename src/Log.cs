/*
 * Thin static wrappers over Unity's console logging. Each is marked Conditional on DEBUG, so calls
 * to them, argument evaluation included, are dropped from builds compiled without that symbol. The
 * overloads taking a format string build the text with string.Format first.
 */
using System;
using System.Diagnostics;
using UnityEngine;
public static class Log
{
    [Conditional("DEBUG")]
    public static void Debug(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    [Conditional("DEBUG")]
    public static void Debug(string message, params object[] args)
    {
        // string.Format throws FormatException when a placeholder index is not smaller than
        // args.Length.
        UnityEngine.Debug.Log(string.Format(message, args));
    }

    [Conditional("DEBUG")]
    public static void Warning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [Conditional("DEBUG")]
    public static void Warning(string message, params object[] args)
    {
        UnityEngine.Debug.LogWarning(string.Format(message, args));
    }

    [Conditional("DEBUG")]
    public static void Error(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    [Conditional("DEBUG")]
    public static void Error(string message, params object[] args)
    {
        UnityEngine.Debug.LogError(string.Format(message, args));
    }

    [Conditional("DEBUG")]
    public static void Exception(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }
}
