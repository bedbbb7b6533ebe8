/*
 * Tests the built HTML5PointExe.exe as a separate Mono process, started in a copy of the example
 * folder. ExampleCopy first registers the converter's install folder with a shell script. The
 * program then gets one pipe-separated argument, and the tests check its exit code and the
 * contents of the output folder.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace HTML5Point.Tests
{
    public class ProgramTests
    {
        /// <summary>Runs a built program under Mono in the folder, with another home folder if given, and returns its exit code.</summary>
        internal static int RunProgram(string program, string arguments, string folder, out string output, string home = null)
        {
            // The program path and the argument are each wrapped in quotes, so the whole
            // pipe-separated string reaches the program as one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(ConverterTests.Install, program) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            // Setting HOME only for the child lets a caller give it another home folder without
            // changing the test process.
            if (home != null) start.EnvironmentVariables["HOME"] = home;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>A copy of the example, with the converter's folder registered as the install folder.</summary>
        private static string ExampleCopy()
        {
            // The script gets the install folder as its argument, and the copy starts only after
            // the script has exited.
            Process.Start("sh", "\"" + Path.Combine(ConverterTests.Install, "register-install-folder.sh") + "\" \"" + ConverterTests.Install + "\"").WaitForExit();
            string folder = ConverterTests.NewFolder();
            // Only top-level files are copied, and subfolders of the example are skipped.
            foreach (string file in Directory.GetFiles(ConverterTests.Example))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            return folder;
        }

        [Theory]
        [InlineData("Html5", "deck.html")]
        [InlineData("Lms", "deck.zip")]
        public void ProgramConvertsTheExampleAndExitsWithOne(string outputType, string result)
        {
            string folder = ExampleCopy();
            string output;

            // The fifth field picks the output type, and success is exit code 1.
            Assert.Equal(1, RunProgram("HTML5PointExe.exe", "\"|Settings.xml|deck|False|" + outputType + "\"", folder, out output));

            // Each output type must leave exactly one file in output, either deck.html or
            // deck.zip.
            Assert.Equal(new[] { result }, Directory.GetFiles(Path.Combine(folder, "output")).Select(Path.GetFileName));
        }

        [Theory]
        [InlineData("|Settings.xml|deck|False")]
        [InlineData("|Settings.xml|deck|Maybe|Html5")]
        public void MalformedCommandLineExitsWithZeroAndWritesNothing(string arguments)
        {
            string folder = ExampleCopy();
            string output;

            // Both cases fail: one has only four fields and the other has "Maybe" in the fourth
            // field. Each must exit with 0 and must not create the output folder.
            Assert.Equal(0, RunProgram("HTML5PointExe.exe", "\"" + arguments + "\"", folder, out output));

            Assert.False(Directory.Exists(Path.Combine(folder, "output")));
        }
    }
}
