using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The scenario tests redirect Console, which is shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a program the way users do, or one of its scenario methods, and returns what it printed.
    /// </summary>
    static class Run
    {
        /// <summary>
        /// Starts a built program from this folder as its own process and waits at most 30 s for it to exit.
        /// </summary>
        public static string Program(string dll)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, dll))
            {
                RedirectStandardOutput = true,
            };
            using var process = System.Diagnostics.Process.Start(info)!;
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(30_000))
            {
                process.Kill(true);
                Assert.Fail(dll + " did not exit within 30 s");
            }
            Assert.Equal(0, process.ExitCode);
            return output.Result;
        }

        /// <summary>
        /// Calls a private scenario method of a Program and waits at most 10 s until doneLine has been
        /// printed count times.
        /// </summary>
        public static string Scenario(Type program, string name, string doneLine, int count)
        {
            var captured = new StringWriter();
            var original = Console.Out;
            Console.SetOut(captured);
            try
            {
                program.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (true)
                {
                    string text;
                    // Console.Out wraps the writer in a synchronized writer that locks itself.
                    lock (Console.Out)
                    {
                        text = captured.ToString();
                    }
                    if (Regex.Matches(text, "^" + Regex.Escape(doneLine) + "\r?$", RegexOptions.Multiline).Count >= count)
                    {
                        return text;
                    }
                    Assert.True(DateTime.UtcNow < deadline, name + " did not finish within 10 s:\n" + text);
                    Thread.Sleep(20);
                }
            }
            finally
            {
                Console.SetOut(original);
            }
        }

        /// <summary>
        /// The numbers printed after "Consumer take: ", in the order they were printed.
        /// </summary>
        public static int[] Taken(string output)
        {
            var taken = Regex.Matches(output, @"^Consumer take: (-?\d+)", RegexOptions.Multiline);
            var items = new int[taken.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = int.Parse(taken[i].Groups[1].Value);
            }
            return items;
        }
    }
}
