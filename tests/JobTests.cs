/*
 * Runs the built tool as a separate dotnet process inside a fresh temporary directory and checks
 * the lines it prints on standard output. Start launches it and gathers output lines from another
 * thread, and WaitFor polls that list under a lock until it matches exactly. WriteInLogs creates
 * files under a Logs subfolder. One test calls FileChecker directly and captures its console
 * output. Dispose kills any started process tree and deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ContFileReadTest.Tests
{
    // Each test gets its own working directory; the tool it started is killed afterwards, even on failure.
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own unique directory.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;
        readonly List<string> lines = new List<string>();
        Process tool;

        // Starts the built tool with dotnet, as a user would, and collects the lines it prints.
        void Start(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
            // The tool's dll is expected in the test assembly's own output folder.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ContFileReadTest.dll"));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            tool = Process.Start(info);
            // Output events arrive on another thread, hence the lock; a null Data marks the end of
            // the stream.
            tool.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            tool.BeginOutputReadLine();
        }

        // Waits up to ten seconds for the output to be exactly the expected lines.
        void WaitFor(params string[] expected)
        {
            // SequenceEqual needs exact order and count, so an extra or repeated line fails the
            // test.
            bool seen = SpinWait.SpinUntil(() => { lock (lines) return lines.SequenceEqual(expected); }, 10000);
            lock (lines)
                Assert.True(seen, "printed: " + string.Join(" | ", lines));
        }

        string WriteInLogs(string name, string text)
        {
            string file = Path.Combine(dir, "Logs", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void FollowsNamedFile()
        {
            string file = WriteInLogs("app.txt", "first\n");
            Start(file);
            WaitFor("first");
            File.AppendAllText(file, "second\n");
            // Three polls: a part printed twice would show by then.
            Thread.Sleep(3000);
            WaitFor("first", "second");
        }

        [Fact]
        public void FollowsNewestLog()
        {
            // old.log is an hour older and newer.txt an hour newer, yet only "new" may print: the
            // newest .log file wins and .txt files are ignored.
            File.SetLastWriteTime(WriteInLogs("old.log", "old\n"), DateTime.Now.AddHours(-1));
            WriteInLogs("new.log", "new\n");
            File.SetLastWriteTime(WriteInLogs("newer.txt", "txt\n"), DateTime.Now.AddHours(1));
            Start();
            WaitFor("new");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExitsWithoutLogs(bool logsFolder)
        {
            // True gives a Logs folder holding only a .txt file; false gives no Logs folder at
            // all.
            if (logsFolder)
                WriteInLogs("notes.txt", "txt\n");
            Start();
            Assert.True(tool.WaitForExit(10000));
            tool.WaitForExit(); // lets the output reader finish
            Assert.Equal(0, tool.ExitCode);
            Assert.Empty(lines);
        }

        [Fact]
        public void CheckWaitsForMissingFile()
        {
            string file = Path.Combine(dir, "late.log");
            var checker = new FileChecker(file);
            var output = new StringWriter();
            Console.SetOut(output);
            // The file does not exist yet, so this call must print nothing.
            checker.Check();
            File.WriteAllText(file, "late\n");
            checker.Check();
            Assert.Equal("late\n", output.ToString());
        }

        public void Dispose()
        {
            // tool stays null when a test never started it.
            tool?.Kill(true);
            Directory.Delete(dir, true);
        }
    }
}
