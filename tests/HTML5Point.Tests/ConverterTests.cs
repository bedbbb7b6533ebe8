/*
 * xUnit tests drive Html5Converter from the install folder over the bundled example slides, and
 * over slides built in code and serialized to XML. Each conversion gets a fresh temporary folder
 * from NewFolder. It calls InitializeConversion with the page path, slide count and fonts, then
 * ConvertSlide once per slide in order. The tests then check the written page text, the files put
 * beside it, the events raised and the return codes. The assembly attribute runs test classes one
 * at a time, so the culture switch in one test and the shared registry and temp folders are never
 * used by two tests at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Xunit;
using ZendaVik.DopPowerXmlCreator;
using ZendaVik.HTML5PointConverter;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HTML5Point.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// The test binaries' folder serves both as the converter's install folder and as the
        /// working folder of the programs run by the other tests; the example slides and pictures
        /// sit under it.
        /// </summary>
        internal static readonly string Install = AppDomain.CurrentDomain.BaseDirectory;
        internal static readonly string Example = Path.Combine(Install, "example");

        /// <summary>A new output folder, and the temporary folder that AddDoctypeToOutput needs.</summary>
        internal static string NewFolder()
        {
            // Creating the folder again when it exists does nothing, so every call may do it.
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HTML5Point"));
            // The "N" format gives 32 hex digits without hyphens, so each call gets a new folder;
            // nothing here deletes them.
            string folder = Path.Combine(Path.GetTempPath(), "h5p-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes a slide file beside the example's pictures.</summary>
        internal static string WriteSlide(string folder, string name, Slide slide)
        {
            string path = Path.Combine(folder, name);
            using (StreamWriter writer = new StreamWriter(path))
            {
                // Callers give pictures absolute paths under Example, so the folder the slide file
                // is written to does not affect where its pictures are found.
                new XmlSerializer(typeof(Slide)).Serialize(writer, slide);
            }
            return path;
        }

        internal static Shape TextShape(string id, params TextField[] fields)
        {
            // The shape's text is one paragraph holding one word, whose text fields are the ones
            // passed in order.
            Shape shape = new Shape { Id = id, Type = ShapeType.ImageWithText };
            shape.Image.FileName = Path.Combine(Example, "textbox.png");
            Word word = new Word();
            word.TextFields.AddRange(fields);
            shape.TextFrame.TextRange.Paragraphs.Add(new Paragraph { Words = { word } });
            return shape;
        }

        internal static TextField Text(string text, string font, string color)
        {
            // Every field gets size 20, which the tests expect back as font-size:20px.
            return new TextField { Text = text, Format = new Format { Size = 20, Font = font, Color = color } };
        }

        /// <summary>
        /// No event handlers are attached here; the slide count passed is the number of files, and
        /// the page path is returned for reading.
        /// </summary>
        private static string Convert(Html5Converter converter, Fonts fonts, params string[] slides)
        {
            string output = Path.Combine(NewFolder(), "deck.html");
            converter.InitializeConversion(output, slides.Length, fonts);
            foreach (string slide in slides)
            {
                converter.ConvertSlide(slide);
            }
            return output;
        }

        [Fact]
        public void ConvertsTheExampleIntoAPlayerPage()
        {
            Html5Converter converter = new Html5Converter(Install);
            converter.Settings.ShowNotes = true;
            List<string> events = new List<string>();
            List<int> codes = new List<int>();
            converter.OnSlideXmlConversionProgress += (slide, shape, count) => events.Add("progress" + slide);
            converter.OnSlideXmlConversionEnd += () => events.Add("end");
            converter.OnConversionCompletion += status => events.Add(status.ToString());
            string output = Path.Combine(NewFolder(), "deck.html");

            converter.InitializeConversion(output, 2, new Fonts());
            codes.Add(converter.ConvertSlide(Path.Combine(Example, "slide1.xml")));
            codes.Add(converter.ConvertSlide(Path.Combine(Example, "slide2.xml")));

            // ConvertSlide returns 0 for a slide that is not the last and 1 when the last slide
            // ends the conversion; the other tests expect -1 after a cancel and -2 for a slide
            // that cannot be read.
            Assert.Equal(new[] { 0, 1 }, codes);
            // Two progress events per slide are expected, one OnSlideXmlConversionEnd only after
            // slide 1, and the Success status last.
            Assert.Equal(new[] { "progress1", "progress1", "end", "progress2", "progress2", "Success" }, events);
            string page = File.ReadAllText(output);
            // The page's files go into a folder named like the page without ".html", here deck
            // beside deck.html.
            string folder = output.Replace(".html", "");
            Assert.StartsWith("<!DOCTYPE html>", page);
            Assert.Contains("<div id=\"s1s0\" class=\"SC\">", page);
            Assert.Contains("<div id=\"s2s0\" class=\"SC\">", page);
            Assert.Contains(".pre0{font-size:28px;color:#FFFFFF;", page);
            Assert.Contains(".pre1{font-size:20px;color:#E8A33D;", page);
            // The first slide's animation data must appear exactly in this form in the page
            // script.
            Assert.Contains("var anima={s1:{t:{i:0,c:1,v:0,n:0},g:0,a:0,f:0,c:{i:1,c0:{i:500,c0:{c0:2,", page);
            Assert.Contains("s1:\"Welcome: click the text to jump to the second slide.\"", page);
            Assert.Contains("onclick=\"hwr(this,0,2)\"", page);
            Assert.Contains("<div id=\"s2s3\" style=\"top:0px;left:0px;height:0px;width:0px;\"></div>", page);
            // The same background on both slides is copied once and numbered by slide 1.
            Assert.Contains("i:[0,1,1]", page);
            Assert.True(File.Exists(Path.Combine(folder, "sb1.jpeg")));
            Assert.False(File.Exists(Path.Combine(folder, "sb2.jpeg")));
            // A shape's picture is named after its slide and shape number: slide 1, shape 2 gives
            // s1s2.png.
            Assert.True(File.Exists(Path.Combine(folder, "s1s2.png")));
        }

        [Fact]
        public void EqualFormatsShareAClassAndSymbolFontsAreMapped()
        {
            Slide slide = new Slide { Width = 720, Height = 540, BackgroundImgPath = Path.Combine(Example, "background.jpg") };
            // Two Arial fields with equal format, then two symbol-font fields, each of a different
            // symbol font.
            slide.Shapes.Add(TextShape("2", Text("a", "Arial", "#0000FF"), Text("b", "Arial", "#0000FF"),
                Text("J\u00F0", "Wingdings", "#0000FF"), Text("\u00F0", "Wingdings 3", "#0000FF")));
            string page = File.ReadAllText(Convert(new Html5Converter(Install), new Fonts(), WriteSlide(NewFolder(), "s.xml", slide)));

            // Both equal Arial fields must share class pre0.
            Assert.Contains("class=\"pre0\">a</pre>", page);
            Assert.Contains("class=\"pre0\">b</pre>", page);
            // The color given as #0000FF is expected in the stylesheet as #FF0000.
            Assert.Contains(".pre0{font-size:20px;color:#FF0000;", page);
            // Symbol-font characters are expected as numeric entities rather than their own codes,
            // and each symbol font gets its own class.
            Assert.Contains("class=\"pre1\">&#9786;&#8680;</pre>", page);
            Assert.Contains("class=\"pre2\">&#8681;</pre>", page);
            // Four fields yield only three classes, pre0 to pre2.
            Assert.DoesNotContain(".pre3", page);
        }

        [Fact]
        public void EmbeddedFaceIsWrittenBesideThePage()
        {
            string faces = NewFolder();
            File.WriteAllText(Path.Combine(faces, "bold.eot"), "face");
            // The face is registered as the bold decoration of Deck Sans; the file's content is
            // only checked back as copied.
            Fonts fonts = new Fonts { Faces = { new EmbeddedFont { Name = "Deck Sans", Decoration = Decoration.Bold, Path = Path.Combine(faces, "bold.eot") } } };
            TextField bold = Text("a", "Deck Sans", "#000000");
            bold.Format.Bold = true;
            Slide slide = new Slide { Width = 720, Height = 540, BackgroundImgPath = Path.Combine(Example, "background.jpg") };
            slide.Shapes.Add(TextShape("2", bold, Text("b", "Deck Sans", "#000000")));
            Html5Converter converter = new Html5Converter(Install);
            converter.Settings.EmbedFont = true;

            string output = Convert(converter, fonts, WriteSlide(NewFolder(), "s.xml", slide));

            string page = File.ReadAllText(output);
            // The face name drops the space and gets "b" for bold ("Deck Sans" bold gives
            // DeckSansb), and the face file is referenced through the page's folder.
            Assert.Contains("@font-face{font-family: 'DeckSansb';src:url('deck/DeckSansb.eot');}", page);
            Assert.Contains("gfc=['DeckSansb'];", page);
            Assert.Contains("font-family:DeckSansb;}", page);
            // The field that is not bold keeps the plain family name and uses no embedded face.
            Assert.Contains("font-family:Deck Sans}", page);
            Assert.Equal("face", File.ReadAllText(Path.Combine(output.Replace(".html", ""), "DeckSansb.eot")));
        }

        [Fact]
        public void SlideThatIsNotXmlFailsTheConversion()
        {
            string broken = Path.Combine(NewFolder(), "broken.xml");
            // The file breaks off inside an element, so it is not well-formed XML.
            File.WriteAllText(broken, "<Slide><Width>");
            Html5Converter converter = new Html5Converter(Install);
            List<Html5Converter.ConversionStatus> statuses = new List<Html5Converter.ConversionStatus>();
            converter.OnConversionCompletion += statuses.Add;

            converter.InitializeConversion(Path.Combine(NewFolder(), "deck.html"), 1, new Fonts());

            // A slide that cannot be read gives -2 and leaves a message in LastError.
            Assert.Equal(-2, converter.ConvertSlide(broken));
            Assert.NotEmpty(converter.LastError);
            // Exactly one completion event, with status Failed.
            Assert.Equal(Html5Converter.ConversionStatus.Failed, Assert.Single(statuses));
        }

        [Fact]
        public void CancelWhileIdleReportsCancelledAndStopsTheNextSlide()
        {
            Html5Converter converter = new Html5Converter(Install);
            List<Html5Converter.ConversionStatus> statuses = new List<Html5Converter.ConversionStatus>();
            converter.OnConversionCompletion += statuses.Add;
            converter.InitializeConversion(Path.Combine(NewFolder(), "deck.html"), 2, new Fonts());
            // Slide 1 of 2 returns 0, so the conversion is idle between slides when it is
            // cancelled.
            Assert.Equal(0, converter.ConvertSlide(Path.Combine(Example, "slide1.xml")));

            converter.CancelConversion();

            // Cancelling while idle raises the Cancelled status before CancelConversion returns.
            Assert.Equal(Html5Converter.ConversionStatus.Cancelled, Assert.Single(statuses));
            Assert.Equal(-1, converter.ConvertSlide(Path.Combine(Example, "slide2.xml")));

            // A new conversion on the same converter runs, with nothing of the cancelled one.
            string page = File.ReadAllText(Convert(converter, new Fonts(), Path.Combine(Example, "slide1.xml"), Path.Combine(Example, "slide2.xml")));
            // The background numbering matches a first conversion (as in the example test), so
            // nothing copied during the cancelled run carries over.
            Assert.Contains(",i:[0,1,1],f:", page);
        }

        [Fact]
        public void SlideThatAdvancesByItselfHasOneTimedStep()
        {
            Slide slide = new Slide { Width = 720, Height = 540, BackgroundImgPath = Path.Combine(Example, "background.jpg") };
            slide.TimeLine.AutoMode = true;
            slide.TimeLine.AutoAdvanceDuration = 2.5f;

            string page = File.ReadAllText(Convert(new Html5Converter(Install), new Fonts(), WriteSlide(NewFolder(), "s.xml", slide)));

            // A duration of 2.5 seconds is expected as 2500 in the page, that is, in milliseconds.
            Assert.Contains("s1:{t:{i:0,c:0,n:1},g:0,a:1,f:0,c:{i:1,c0:{i:2500,c0:{c0:0,c1:2500,c2:2500,c4:'n',v:0}}}}", page);
        }

        [Fact]
        public void NumbersAreWrittenWithADecimalPointInACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so any number formatted with the current culture
            // would show as 720,5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Html5Converter converter = new Html5Converter(Install);
                converter.Settings.OutputWindowScale = 75;
                Slide slide = new Slide { Width = 720.5f, Height = 540, BackgroundImgPath = Path.Combine(Example, "background.jpg") };

                string page = File.ReadAllText(Convert(converter, new Fonts(), WriteSlide(NewFolder(), "s.xml", slide)));

                // The width 720.5 and the scale 75 percent (0.75) must be written with a point.
                Assert.Contains(",sw:720.5,", page);
                Assert.Contains(",f:0.75,", page);
                // The converter must leave the thread's culture as it found it.
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                // Restoring the culture keeps the change from reaching later tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
