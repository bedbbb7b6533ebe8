/*
 * Tests the LMS packaging path of the converter. ConvertForLms turns on SCORM output, converts the
 * two example slides for one course type and opens the deck.zip that results. The tests then read
 * entries from that archive through Entry and check its page, runtime scripts and course
 * description.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;
using ZendaVik.DopPowerXmlCreator;
using ZendaVik.HTML5PointConverter;

namespace HTML5Point.Tests
{
    public class LmsPackagingTests
    {
        /// <summary>
        /// Every call gets a fresh folder, so a test sees only the files that this one conversion
        /// wrote. The caller must dispose the returned archive, which the tests do with using
        /// blocks.
        /// </summary>
        private static ZipArchive ConvertForLms(ScormType type, out string folder)
        {
            folder = ConverterTests.NewFolder();
            Html5Converter converter = new Html5Converter(ConverterTests.Install);
            converter.Settings.ScormOutput = true;
            converter.Settings.ScormType = type;
            converter.Settings.CourseTitle = "Deck course";
            converter.Settings.LessonTitle = "Deck lesson";
            // The value 80 set here is the one the SCORM 1.2 test later expects in the manifest's
            // masteryscore element.
            converter.Settings.MasteryScore = 80;
            converter.InitializeConversion(Path.Combine(folder, "deck.html"), 2, new Fonts());
            converter.ConvertSlide(Path.Combine(ConverterTests.Example, "slide1.xml"));
            Assert.Equal(1, converter.ConvertSlide(Path.Combine(ConverterTests.Example, "slide2.xml")));
            // Opening deck.zip here also fails the calling test if the conversion wrote no
            // package.
            return ZipFile.OpenRead(Path.Combine(folder, "deck.zip"));
        }

        private static string Entry(ZipArchive zip, string name)
        {
            // GetEntry returns null for a name that is not in the archive, so a missing entry ends
            // the test with an exception rather than a failed assertion.
            using (StreamReader reader = new StreamReader(zip.GetEntry(name).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Scorm12PackageReplacesThePageAndItsFolder()
        {
            string folder;
            using (ZipArchive zip = ConvertForLms(ScormType.Scorm1Point2, out folder))
            {
                // deck.zip as the folder's only entry shows that the page and its asset folder
                // were moved into the package and not left beside it.
                Assert.Equal(new[] { "deck.zip" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName));
                // The quotes around incomplete appear as the &#39; entity, so the expected text
                // must match that encoding.
                Assert.Contains("onunload=\"return unloadSCO(&#39;incomplete&#39;)\"", Entry(zip, "deck.html"));
                Assert.NotNull(zip.GetEntry("deck/sb1.jpeg"));
                Assert.Contains("LMSInitialize", Entry(zip, "lmsruntime.js"));
                Assert.Contains("win.API||null", Entry(zip, "APIWrapper.js"));
                string manifest = Entry(zip, "imsmanifest.xml");
                Assert.Contains("<schemaversion>1.2</schemaversion>", manifest);
                Assert.Contains("<title>Deck course</title>", manifest);
                Assert.Contains("href=\"deck.html\"", manifest);
                Assert.Contains("<adlcp:masteryscore>80</adlcp:masteryscore>", manifest);
            }
        }

        [Theory]
        [InlineData(ScormType.AiccApiBinding, "deck.crs", "Course_Title=Deck course", "LMSFinish")]
        [InlineData(ScormType.Scorm4ThEdition2004, "imsmanifest.xml", "<schemaversion>2004 4th Edition</schemaversion>", "Terminate")]
        public void CourseTypePicksTheDescriptionAndRuntimeScript(ScormType type, string description, string text, string runtime)
        {
            string folder;
            using (ZipArchive zip = ConvertForLms(type, out folder))
            {
                Assert.Contains(text, Entry(zip, description));
                Assert.Contains(runtime, Entry(zip, "lmsruntime.js"));
                // A manifest is expected for every course type except the AICC binding, which is
                // described by deck.crs instead.
                Assert.Equal(type == ScormType.AiccApiBinding, zip.GetEntry("imsmanifest.xml") == null);
            }
        }
    }
}
