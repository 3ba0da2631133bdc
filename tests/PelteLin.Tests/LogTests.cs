/*
 * Checks that Log.Write appends a line "[yyyy-MM-dd HH:mm:ss]: text" to Log/Err<yyyyMMdd>.log
 * beside the running program.
 */
using System;
using System.IO;
using PelteLin;
using Xunit;

namespace PelteLin.Tests
{
    public class LogTests
    {
        [Fact]
        public void WriteAppendsATimestampedLineToTheDaysFile()
        {
            // A fresh GUID keeps lines from earlier runs in the same day's file from matching.
            string text = "log test " + Guid.NewGuid();
            Log.Write(text);
            // Beside the running program: under the test runner, the test host's folder.
            string program = Path.GetDirectoryName(Path.GetFullPath(Environment.GetCommandLineArgs()[0]));
            string file = Path.Combine(program, "Log",
                "Err" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            string line = Array.Find(File.ReadAllLines(file), l => l.EndsWith("]: " + text));
            Assert.NotNull(line);
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]: ", line);
        }
    }
}
