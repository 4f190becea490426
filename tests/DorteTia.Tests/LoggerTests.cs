/*
 * Checks LogHelper and ConsoleHelper. The log tests register a unique log name under a key, write
 * through that key and read the file back. They check for one "[Level]\t… : message" line per
 * call, for the Unknown log on unregistered keys, and for what re-registering does. The console
 * test swaps Console.Out for a StringWriter and checks that ConsoleHelper prints nothing at once,
 * then every line in order after a pause, even under parallel writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorteTia.Toolkit.Logger;
using Xunit;

namespace DorteTia.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// A new GUID per call keeps tests from sharing a log file.
        /// </summary>
        private static string NewLogName() => "DorteTia.Tests." + Guid.NewGuid().ToString("N");

        [Fact]
        public void RegisteredLogGetsOneLevelDateMessageLinePerCall()
        {
            var name = NewLogName();
            using var restored = new RestoredOnDispose(TestFolders.LogFile(name));

            LogHelper.RegisterLog("tests", name);
            LogHelper.Log("first", LogHelper.Level.Warning, "tests");
            // No level is given, and the second assertion shows the default is Message.
            LogHelper.Log("second", logKey: "tests");
            LogHelper.LogError(new Exception("outer", new InvalidOperationException("inner")), "tests", false);

            var lines = File.ReadAllLines(TestFolders.LogFile(name));
            // Three calls give four lines: LogError writes the outer message as a Critical line
            // and the inner exception's message on the next line.
            Assert.Equal(4, lines.Length);
            Assert.Matches(@"^\[Warning\]\t.+ : first$", lines[0]);
            Assert.Matches(@"^\[Message\]\t.+ : second$", lines[1]);
            Assert.Matches(@"^\[Critical\]\t.+ : outer$", lines[2]);
            Assert.Equal("inner", lines[3]);
        }

        [Fact]
        public void UnregisteredKeyWritesToTheUnknownLog()
        {
            using var restored = new RestoredOnDispose(TestFolders.LogFile("Unknown"));

            LogHelper.Log("nobody registered me", LogHelper.Level.Message, "never-registered");

            Assert.EndsWith(" : nobody registered me" + Environment.NewLine, File.ReadAllText(TestFolders.LogFile("Unknown")));
        }

        [Fact]
        public void ReRegisteringWithAnEmptyNameKeepsThePathAndANullKeyIsIgnored()
        {
            var name = NewLogName();
            using var restored = new RestoredOnDispose(TestFolders.LogFile(name));

            LogHelper.RegisterLog("kept", name);
            LogHelper.RegisterLog("kept", string.Empty);
            // A null key must neither throw nor replace the "kept" entry.
            LogHelper.RegisterLog(null, name);
            LogHelper.Log("still here", LogHelper.Level.Message, "kept");

            Assert.Contains(" : still here", File.ReadAllText(TestFolders.LogFile(name)));
        }

        [Fact]
        public void ConsoleLinesPrintInOrderOnceWritesPauseForASecond()
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                ConsoleHelper.Write("one");
                ConsoleHelper.Write("two", ConsoleHelper.ConsoleInputSeverity.Warning);
                ConsoleHelper.Write("three", ConsoleHelper.ConsoleInputSeverity.Error);
                // Nothing has been printed yet; the writes are held back.
                Assert.Equal(string.Empty, output.ToString());

                Thread.Sleep(2000);

                // The default severity prints as INFOS, and the final empty element supplies the
                // trailing newline.
                var expected = string.Join(Environment.NewLine, "INFOS : one", "WARNING : two", "ERROR : three", "");
                Assert.Equal(expected, output.ToString());

                // Writes from several threads at once all print, once each.
                output.GetStringBuilder().Clear();
                Parallel.For(0, 4, thread =>
                {
                    for (var i = 0; i < 5000; i++) ConsoleHelper.Write($"{thread}-{i}");
                });

                Thread.Sleep(2000);

                var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                // 4 threads × 5000 writes = 20000 lines, each "thread-i" unique, so equal counts
                // mean no line was lost or doubled.
                Assert.Equal(20000, lines.Length);
                Assert.Equal(20000, lines.Distinct().Count());
            }
            finally
            {
                // Console.Out is process-wide, so it is put back even when an assertion fails.
                Console.SetOut(original);
            }
        }
    }
}
