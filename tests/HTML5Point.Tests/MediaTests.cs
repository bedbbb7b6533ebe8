/*
 * Tests media handling in the converter by making real clips with ffmpeg and measuring the
 * converted files with ffprobe. Both programs must be on the PATH. MediaSlide writes a slide that
 * has one video shape, one audio shape and an entrance effect with a sound. The tests follow the
 * media conversion events, check file sizes, durations and the page markup, and cancel a
 * conversion while ffmpeg is running.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using ZendaVik.DopPowerXmlCreator;
using ZendaVik.HTML5PointConverter;

namespace HTML5Point.Tests
{
    public class MediaTests
    {
        private static string Run(string program, string arguments)
        {
            // The "-v error" prefix keeps the log quiet, so redirected output holds only what
            // ffprobe was asked to print, such as "240,190".
            ProcessStartInfo start = new ProcessStartInfo(program, "-v error " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>A slide with a video shape (id 2), then an audio shape (id 3), and an entrance with a sound.</summary>
        private static string MediaSlide(int seconds)
        {
            string folder = ConverterTests.NewFolder();
            // The clip's picture runs for the requested number of seconds at 320x240, and a
            // one-second sine wave gives it an audio stream.
            Run("ffmpeg", "-f lavfi -i testsrc=d=" + seconds + ":s=320x240 -f lavfi -i sine=d=1 \"" + Path.Combine(folder, "clip.avi") + "\"");
            Run("ffmpeg", "-f lavfi -i sine=d=1 \"" + Path.Combine(folder, "sound.wav") + "\"");
            Slide slide = new Slide { Width = 720, Height = 540, BackgroundImgPath = Path.Combine(ConverterTests.Example, "background.jpg") };
            Shape video = new Shape { Id = "2", Type = ShapeType.Video, Video = { FilePath = "clip.avi" } };
            // The shape's picture is about 243.7 by 187.2, while the test expects 240 by 190
            // output from a 320 by 240 source, so the video is resized.
            video.Image = new ShapeImage { FileName = Path.Combine(ConverterTests.Example, "picture.png"), Width = 243.7f, Height = 187.2f };
            slide.Shapes.Add(video);
            slide.Shapes.Add(new Shape { Id = "3", Type = ShapeType.Audio, Audio = { FilePath = "sound.wav" } });
            // The effect uses the same sound.wav as the audio shape, which lets a test check that
            // one source file can give two sets of outputs.
            Effect entrance = new Effect { ShapeId = "2", AnimType = AnimType.Entrance, Name = "Fade", SoundFile = "sound.wav" };
            slide.TimeLine.DopSequence.EffectGroups.Add(new EffectGroup { Effects = { entrance } });
            return ConverterTests.WriteSlide(folder, "slide.xml", slide);
        }

        [Fact]
        public void VideoAudioAndEffectSoundAreConvertedForTheBrowser()
        {
            Html5Converter converter = new Html5Converter(ConverterTests.Install);
            List<string> events = new List<string>();
            converter.OnMediaConversionStart += file => events.Add("start " + Path.GetFileName(file));
            converter.OnMediaConversionEnd += () => events.Add("end");
            string output = Path.Combine(ConverterTests.NewFolder(), "deck.html");
            converter.InitializeConversion(output, 1, new Fonts());

            Assert.Equal(1, converter.ConvertSlide(MediaSlide(1)));

            string folder = output.Replace(".html", "");
            // sound.wav is reported once, yet the loop below expects both the as1s3 files and the
            // a0 files.
            Assert.Equal(new[] { "start clip.avi", "end", "start sound.wav", "end" }, events);
            Assert.Equal("240,190", Run("ffprobe", "-select_streams v:0 -show_entries stream=width,height -of csv=p=0 \"" + Path.Combine(folder, "vs1s2.mp4") + "\""));
            Assert.Equal("240,190", Run("ffprobe", "-select_streams v:0 -show_entries stream=width,height -of csv=p=0 \"" + Path.Combine(folder, "vs1s2.ogg") + "\""));
            // A size check on each file is enough here, because ffprobe has already checked the
            // dimensions of both video outputs.
            foreach (string file in new[] { "as1s3.mp3", "as1s3.ogg", "a0.mp3", "a0.ogg" })
            {
                Assert.True(new FileInfo(Path.Combine(folder, file)).Length > 0, file);
            }
            string page = File.ReadAllText(output);
            Assert.Contains("onclick=\"audio(this)\"", page);
            Assert.Contains("c6:'a0'", page);
        }

        [Fact]
        public void ConvertingAgainReplacesTheAudio()
        {
            string output = Path.Combine(ConverterTests.NewFolder(), "deck.html");
            // Both passes write to the same output page with a new converter each time. Only the
            // sound's length changes, from one second to two.
            foreach (int seconds in new[] { 1, 2 })
            {
                string folder = ConverterTests.NewFolder();
                Run("ffmpeg", "-f lavfi -i sine=d=" + seconds + " \"" + Path.Combine(folder, "sound.wav") + "\"");
                Slide slide = new Slide { Width = 720, Height = 540, BackgroundImgPath = Path.Combine(ConverterTests.Example, "background.jpg") };
                slide.Shapes.Add(new Shape { Id = "3", Type = ShapeType.Audio, Audio = { FilePath = "sound.wav" } });
                Html5Converter converter = new Html5Converter(ConverterTests.Install);
                converter.InitializeConversion(output, 1, new Fonts());
                converter.ConvertSlide(ConverterTests.WriteSlide(folder, "slide.xml", slide));
            }

            foreach (string file in new[] { "as1s3.mp3", "as1s3.ogg" })
            {
                string duration = Run("ffprobe", "-show_entries format=duration -of csv=p=0 \"" + Path.Combine(output.Replace(".html", ""), file) + "\"");
                // A duration starting with "2.0" shows that the second pass's two-second sound
                // replaced the first pass's files instead of being skipped.
                Assert.StartsWith("2.0", duration);
            }
        }

        [Fact]
        public void CancelDuringMediaKillsItsFfmpegOnlyAndStopsAtTheNextShape()
        {
            // This unrelated ffmpeg plays 60 seconds of sine in real time. It must still be
            // running after the cancel, which shows that the cancel stops only the converter's own
            // ffmpeg.
            Process bystander = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -v error -re -f lavfi -i sine=d=60 -f null -") { UseShellExecute = false });
            Html5Converter converter = new Html5Converter(ConverterTests.Install);
            List<Html5Converter.ConversionStatus> statuses = new List<Html5Converter.ConversionStatus>();
            converter.OnConversionCompletion += statuses.Add;
            string output = Path.Combine(ConverterTests.NewFolder(), "deck.html");
            string folder = output.Replace(".html", "");
            // A thread starts on each media conversion start, so the converter's thread is not
            // blocked while it waits.
            converter.OnMediaConversionStart += file => new Thread(() =>
            {
                // It waits up to 200 times 50 ms, about 10 seconds, for both video outputs to
                // appear, and then cancels in the middle of encoding the 60-second clip.
                for (int wait = 0; wait < 200 && !(File.Exists(Path.Combine(folder, "vs1s2.mp4")) && File.Exists(Path.Combine(folder, "vs1s2.ogg"))); wait++) Thread.Sleep(50);
                converter.CancelConversion();
            }).Start();
            converter.InitializeConversion(output, 1, new Fonts());

            Assert.Equal(-1, converter.ConvertSlide(MediaSlide(60)));

            Assert.Equal(Html5Converter.ConversionStatus.Cancelled, Assert.Single(statuses));
            // An empty duration means ffprobe could not read the cut-off mp4.
            Assert.Equal("", Run("ffprobe", "-show_entries format=duration -of csv=p=0 \"" + Path.Combine(folder, "vs1s2.mp4") + "\""));
            // No as1s3.mp3 shows that conversion stopped before the audio shape that follows the
            // video.
            Assert.False(File.Exists(Path.Combine(folder, "as1s3.mp3")));
            Assert.False(bystander.HasExited);
            bystander.Kill();
        }
    }
}
