/*
 * Undefines DEBUG for this file, so every Log call here is dropped at compile time together with
 * its argument expressions: the counter is never incremented and nothing is printed.
 */
#undef DEBUG
using System;
using System.IO;
using Xunit;

// Compiled without DEBUG, as a release build's callers are.
public class LogWithoutDebugTests
{
    [Fact]
    public void WithoutDebugTheCallsVanishWithTheirArguments()
    {
        StringWriter console = new StringWriter();
        Console.SetOut(console);
        int evaluated = 0;
        Log.Debug("x {0}", ++evaluated);
        Log.Warning(++evaluated);
        Log.Error(++evaluated);
        Log.Exception(new Exception((++evaluated).ToString()));
        Assert.Equal(0, evaluated);
        Assert.Empty(console.ToString());
    }
}
