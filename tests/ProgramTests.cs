/*
 * Runs the built program as a child process against temporary folders of .c and .h files, checks
 * its printed listing and exit code, and calls Program.GetLatestVersion directly on single
 * temporary files. Run handles starting the program and answering its closing key prompt, and Line
 * builds each expected row. Each test creates its own folder or file and deletes it at the end.
 */
namespace ListVersions.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    public class ProgramTests
    {
        /// <summary>
        /// Used both to run the program under test and as the source that is copied into a
        /// temporary folder.
        /// </summary>
        private static readonly string ProgramDll = typeof(Program).Assembly.Location;

        // Main ends in Console.ReadKey(), so the program runs inside a pseudo-terminal of util-linux
        // script and, once it is seen waiting, is given its key.
        private static (string[] Lines, int ExitCode) Run(string Dll, string Arguments)
        {
            // script's -q hides its own messages, -e makes script exit with the child's exit code,
            // and -c gives the command; /dev/null discards the typescript it would otherwise save.
            ProcessStartInfo Start = new ProcessStartInfo("script", $"-qec \"dotnet {Dll} {Arguments}\" /dev/null")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            Start.Environment["TERM"] = "dumb";

            using Process Script = Process.Start(Start);
            string Output = "";
            int Next = 0;
            // Reads one character at a time because the prompt ends without a newline, so reading
            // whole lines would block; the loop also stops at end of stream.
            while (Output.EndsWith("Press key to continue...") == false && (Next = Script.StandardOutput.Read()) >= 0)
            {
                Output += (char)Next;
            }
            // Times out and returns false only if the program is still running, which shows it is
            // really waiting for the key.
            Assert.False(Script.WaitForExit(500));
            Script.StandardInput.Write("x");
            Script.StandardInput.Close();
            Script.WaitForExit();
            // The pseudo-terminal ends lines with "\r\n", so carriage returns are removed before
            // splitting, letting rows compare exactly with Line.
            return (Output.Replace("\r", "").Split('\n'), Script.ExitCode);
        }

        private static string Line(string FileName, string Version)
        {
            // For example, Line("main.c", "") is "main.c" followed by 24 spaces, the row expected
            // for a file with no history entry.
            return FileName.PadRight(30, ' ') + Version;
        }

        [Fact]
        public void ListsEachCFileAndItsHeaderWithTheLatestVersion()
        {
            string Folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(Folder, "uart.c"), "History:\n1.1 - 2015-03-01 JS Fixed baud\n**/\n");
            File.WriteAllText(Path.Combine(Folder, "uart.h"), "History:\n1.0 - 2016-05-05 CD Made\n**/\n");
            File.WriteAllText(Path.Combine(Folder, "main.c"), "int x;\n");

            (string[] Lines, int ExitCode) = Run(ProgramDll, Folder);

            Assert.Equal(0, ExitCode);
            Assert.Contains(Line("main.c", ""), Lines);
            int Uart = Array.IndexOf(Lines, Line("uart.c", "2015-03-01 - JS"));
            Assert.True(Uart >= 0);
            // The header's row must come directly after its C file's row.
            Assert.Equal(Line("uart.h", "2016-05-05 - CD"), Lines[Uart + 1]);
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void ListsTheProgramsOwnFolderWithNoFolderOrAMissingOne()
        {
            string Folder = Directory.CreateTempSubdirectory().FullName;
            string Dll = Path.Combine(Folder, "ListVersions.dll");
            File.Copy(ProgramDll, Dll);
            // The runtimeconfig file is copied too, because dotnet needs it beside the copied dll
            // to start it.
            File.Copy(Path.ChangeExtension(ProgramDll, ".runtimeconfig.json"), Path.ChangeExtension(Dll, ".runtimeconfig.json"));
            File.WriteAllText(Path.Combine(Folder, "beside.c"), "History:\n1.0 - 2017-07-07 EF Made\n**/\n");

            Assert.Contains(Line("beside.c", "2017-07-07 - EF"), Run(Dll, "").Lines);
            // An empty argument and a folder that does not exist must both give the listing of the
            // folder holding the dll.
            Assert.Contains(Line("beside.c", "2017-07-07 - EF"), Run(Dll, Folder + "/missing").Lines);
            Directory.Delete(Folder, true);
        }

        [Theory]
        // Only lines between "History:" and "**/" count.
        [InlineData("1.0 - 2014-01-01 AB Old\nHistory:\n1.1 - 2015-03-01 JS Fix\n**/\n1.2 - 2016-01-01 CD New\n", "2015-03-01 - JS")]
        // The last entry wins, not the newest; tabs split words as spaces do.
        [InlineData("History:\n1.1 - 2015-03-01 JS Fix\n1.0\t-\t2014-01-01\tAB\tMade\n", "2014-01-01 - AB")]
        // An entry needs five words, "-" as its second and a date starting with "20".
        [InlineData("History:\n1.0 - 2014-01-01 AB Made\n1.1 - 2015-03-01 JS\n1.2 : 2015-04-01 JS Fix\n1.3 - 1999-05-01 JS Fix\n", "2014-01-01 - AB")]
        public void GetLatestVersionTakesTheLastEntryOfTheHistoryBlock(string Text, string Expected)
        {
            string FileName = Path.GetTempFileName();
            File.WriteAllText(FileName, Text);

            // The expected value has the form "date - initials", taken from the third and fourth
            // words of the entry.
            Assert.Equal(Expected, Program.GetLatestVersion(FileName));
            File.Delete(FileName);
        }
    }
}
