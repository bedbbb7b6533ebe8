/*
 * These tests run InclussionListManip.exe from the install folder through ProgramTests.RunProgram,
 * passing -i or -u and a manifest path. They then read the current user's VSTO inclusion list from
 * the registry to see what was added or removed. Each entry is compared as its Url and PublicKey
 * joined by one space.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace HTML5Point.Tests
{
    public class InclusionListTests
    {
        /// <summary>
        /// The key text goes into each test manifest and is expected back unchanged as the entry's
        /// PublicKey.
        /// </summary>
        private const string Key = "<RSAKeyValue><Modulus>q8Zx</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>Url and PublicKey of every inclusion list entry.</summary>
        private static string[] Entries()
        {
            // CreateSubKey also opens a list that does not exist yet, which then gives an empty
            // array instead of failing.
            using (RegistryKey list = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\VSTO\\Security\\Inclusion"))
            {
                return list.GetSubKeyNames().Select(name =>
                {
                    using (RegistryKey entry = list.OpenSubKey(name))
                    {
                        return entry.GetValue("Url") + " " + entry.GetValue("PublicKey");
                    }
                }).ToArray();
            }
        }

        private static string Run(string arguments)
        {
            string output;
            // Every run through this helper must exit with 0; the printed text is returned for
            // checking.
            Assert.Equal(0, ProgramTests.RunProgram("InclussionListManip.exe", arguments, ConverterTests.Install, out output));
            return output;
        }

        [Fact]
        public void AddsTheManifestOnceAndRemovesIt()
        {
            string manifest = Path.Combine(ConverterTests.NewFolder(), "HTML5Point.vsto");
            // A minimal manifest carrying the key in its signature.
            File.WriteAllText(manifest, "<asmv1:assembly xmlns:asmv1=\"urn:schemas-microsoft-com:asm.v1\"><publisherIdentity/><Signature><KeyInfo><KeyValue>" + Key + "</KeyValue></KeyInfo></Signature></asmv1:assembly>");
            // The expected entry is the manifest's file URI followed by the key.
            string entry = new Uri(manifest).AbsoluteUri + " " + Key;

            Run("-i \"" + manifest + "\"");
            Run("-i \"" + manifest + "\"");
            // Adding the same manifest twice must leave exactly one entry for it.
            Assert.Equal(1, Entries().Count(e => e == entry));

            Run("-u \"" + manifest + "\"");
            // After -u, no entry of that manifest's URI remains.
            Assert.DoesNotContain(Entries(), e => e.StartsWith(new Uri(manifest).AbsoluteUri));
        }

        [Fact]
        public void AddAndRemoveReportAnInclusionListThatCannotBeOpened()
        {
            // The user's registry cannot be opened when the home folder is a file.
            string folder = ConverterTests.NewFolder();
            string home = Path.Combine(folder, "home");
            File.WriteAllText(home, "");
            string manifest = Path.Combine(folder, "HTML5Point.vsto");
            File.WriteAllText(manifest, "<assembly>" + Key + "</assembly>");

            foreach (string option in new[] { "-i", "-u" })
            {
                string output;
                // Both options must exit with 1 and print that the list could not be opened.
                Assert.Equal(1, ProgramTests.RunProgram("InclussionListManip.exe", option + " \"" + manifest + "\"", ConverterTests.Install, out output, home));
                Assert.Contains("could not be", output);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("-x file.vsto")]
        public void OtherCommandLinesPrintTheUsageAndChangeNothing(string arguments)
        {
            // Taken before the run, so the comparison after it catches any entry added or removed.
            string[] before = Entries();

            // An empty command line and an unknown option both print the usage and still exit with
            // 0.
            Assert.Contains("InclussionListManip.exe [-i/-u] <filename.vsto>", Run(arguments));

            Assert.Equal(before, Entries());
        }
    }
}
