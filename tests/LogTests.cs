/*
 * Captures standard output and checks that each Log method, with or without format arguments,
 * reaches it in call order, with warnings, errors and exceptions carrying the engine stub's
 * prefixes and the exception's ToString.
 */
using System;
using System.IO;
using Xunit;

public class LogTests
{
    [Fact]
    public void InDebugBuildsMessagesReachTheConsoleAtTheirLevel()
    {
        StringWriter console = new StringWriter();
        Console.SetOut(console);
        Log.Debug("plain");
        Log.Debug("level {0} of {1}", 3, 90);
        Log.Warning("warn {0}", 1);
        Log.Error("broken");
        Log.Exception(new InvalidOperationException("bad"));
        string[] expected = { "plain", "level 3 of 90", "Warning: warn 1", "Error: broken", "Exception: System.InvalidOperationException: bad" };
        Assert.Equal(expected, console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
