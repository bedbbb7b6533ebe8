/*
 * Runs ffmpeg.exe from the support folder to turn one input media file into web formats in the
 * output HTML folder: video to mp4 and ogg, audio to mp3 and ogg. VideoConversion and
 * AudioConversion each run one format on a new worker thread and the other on the calling thread,
 * then block until the worker signals _workerDone. Every started ffmpeg process sits in the shared
 * static RunningProcesses list while it runs, so Html5Converter can kill it on cancel. Failures
 * are only logged and nothing is returned, so Conversion.OutputHtmlFolder and
 * Html5ConverterConstants.SupportFilePath must be set before these calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ZendaVik.Log;
using System.IO;

namespace ZendaVik.HTML5PointConverter
{
    class MediaConverter
    {
        /// <summary>
        /// Rounded to the nearest multiple of 10 by the sized constructor; both stay 0 with the
        /// two-argument constructor.
        /// </summary>
        private readonly int _height;
        private readonly int _width;
        private readonly string _inFileName = "";
        private readonly string _outFileName = "";
        /// <summary>
        /// Signalled at the end of the worker-thread method and reset at the start of each
        /// VideoConversion or AudioConversion call, so a signal left by an earlier call cannot
        /// release the next wait.
        /// </summary>
        private ManualResetEvent _workerDone = new ManualResetEvent(false);
        private static readonly LogHelper LogHelper = new LogHelper(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        /// <summary>
        /// The ffmpeg processes started here that have not ended yet; Html5Converter kills them on
        /// cancel. Locked while it is read or changed.
        /// </summary>
        internal static readonly List<Process> RunningProcesses = new List<Process>();
        /// <summary>
        /// The size is truncated to int, then rounded to the nearest multiple of 10, with a
        /// remainder of 5 rounding up: 487.9 gives 487, remainder 7, so 490; 483 gives 480; 485
        /// gives 490.
        /// </summary>
        public MediaConverter(float height, float width, string iFileName, string oFileName)
        {
           
            _height = (int) height;
            int heightRem = _height%10;
            if (heightRem != 0)
            {
                if (heightRem > 5 || heightRem == 5)
                {
                    _height = (10 - heightRem) + _height;
                }
                else
                {
                    _height -= heightRem;
                }
            }

            // Width goes through the same rounding as height, e.g. 1023.4 gives 1023, remainder 3,
            // so 1020.
            _width = (int) width;
            int widthRem = _width%10;

            if (widthRem != 0)
            {
                if (widthRem > 5 || widthRem == 5)
                {
                    _width = (10 - widthRem) + _width;
                }
                else
                {
                    _width -= widthRem;
                }
            }
            _inFileName = iFileName;
            _outFileName = oFileName;
        }

        /// <summary>
        /// Leaves _width and _height at 0; the audio methods pass no size to ffmpeg, so they do not
        /// read them.
        /// </summary>
        public MediaConverter(string iFileName, string oFileName)
        {
            _inFileName = iFileName;
            _outFileName = oFileName;
        }

        /// <summary>
        /// The worker thread is not joined; WaitOne returns once ConvertVideoToMp4 has closed its
        /// process and set _workerDone, so both outputs are finished when this method returns.
        /// </summary>
        internal void VideoConversion()
        {
            _workerDone.Reset();
            Thread thread = new Thread(ConvertVideoToMp4);
            thread.Start();
            ConvertVideoToOgg();
            _workerDone.WaitOne();
        }

        private void ConvertVideoToSwf()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "ffmpeg.exe"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = false
                }
            };
            string outfile = Conversion.OutputHtmlFolder + "\\" + _outFileName + ".swf";

            string commandLine = "-i \"" + _inFileName + "\" -y" + " -s " + _width + "*" + _height + " \"" +
                                 outfile + "\"";
            process.StartInfo.Arguments = commandLine;

            try
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to swf conversion started");
                process.Start();
                lock (RunningProcesses) RunningProcesses.Add(process);
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to swf conversion completed");
                process.WaitForExit();
            }
            catch (Exception)
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("error in video to mp4 conversion");
            }
            lock (RunningProcesses) RunningProcesses.Remove(process);
            process.Close();
        }

        private void ConvertVideoToMp4()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "ffmpeg.exe"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = false
                }
            };
            // Output is OutputHtmlFolder, a backslash, the out-name and ".mp4"; an existing file
            // of that name is overwritten because of -y.
            string outfile = Conversion.OutputHtmlFolder + "\\" + _outFileName + ".mp4";

            // The size argument is built from the rounded fields, e.g. width 640 and height 480
            // give "-s 640*480".
            string commandLine = "-i \"" + _inFileName + "\" -y" + " -s " + _width + "*" + _height + " \"" +
                                 outfile + "\"";
            process.StartInfo.Arguments = commandLine;
            try
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to mp4 conversion started");
                process.Start();
                // The process is listed only after Start, so a cancel that runs before this line
                // does not see it and cannot kill it.
                lock (RunningProcesses) RunningProcesses.Add(process);
                process.WaitForExit();
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to mp4 conversion completed");
            }
            catch
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("error in video to mp4 conversion");
            }
            // Reached on both success and failure; if Start threw, the process was never added and
            // Remove leaves the list unchanged.
            lock (RunningProcesses) RunningProcesses.Remove(process);
            process.Close();
            // Set after the catch, so a failed mp4 conversion still releases the caller waiting in
            // VideoConversion.
            _workerDone.Set();
        }

      
        private void ConvertVideoToOgg()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "ffmpeg.exe"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = false
                }
            };
            // Shares its name with the audio ogg output, so audio and video with the same out-name
            // would write the same file.
            string outfile = Conversion.OutputHtmlFolder + "\\" + _outFileName + ".ogg";

            // The ogg video is encoded with the libtheora video codec and the libvorbis audio
            // codec, at the same rounded size as the mp4.
            string commandLine = "-i \"" + _inFileName + "\" -vcodec libtheora -acodec libvorbis" + " -y" + 
                                 " -s " + _width +"*" + _height + " \"" + outfile + "\"";
            process.StartInfo.Arguments = commandLine;
            try
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to ogg conversion started");
                process.Start();
                // Runs on the caller's thread while the mp4 worker runs, so both ffmpeg processes
                // can be in RunningProcesses at once.
                lock (RunningProcesses) RunningProcesses.Add(process);
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("video to ogg conversion completed");
                process.WaitForExit();
            }
            catch
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("error video to ogg conversion");
            }
            lock (RunningProcesses) RunningProcesses.Remove(process);
            process.Close();
        }

        /// <summary>
        /// Same pattern as VideoConversion: mp3 on a new thread, ogg on the caller's thread, and
        /// the method returns only after ConvertAudioToMp3 sets _workerDone.
        /// </summary>
        public void AudioConversion()
        {
            _workerDone.Reset();
            Thread thread = new Thread(ConvertAudioToMp3);
            thread.Start();
            ConvertAudioToOgg();
            _workerDone.WaitOne();
        }

        private void ConvertAudioToMp3()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "ffmpeg.exe"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = false
                }
            };
            // -y overwrites an MP3 of the same out-name, as the video commands do.
            string commandLine = " -i \"" + _inFileName + "\" -y" +
                          " -ab 64k \"" + Conversion.OutputHtmlFolder + "\\" + _outFileName + ".mp3\"";
            // The mp3 is written at a 64k audio bitrate into OutputHtmlFolder under the out-name
            // with ".mp3".
            process.StartInfo.Arguments = commandLine;

            try
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("audio to mp3 Conversion started");
                process.Start();
                lock (RunningProcesses) RunningProcesses.Add(process);
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("mp3 Conversion completed");
                process.WaitForExit();
            }
            catch
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("error in audio to mp3 conversion");
            }
            lock (RunningProcesses) RunningProcesses.Remove(process);
            process.Close();
            // Set even when ffmpeg failed to start or exited with an error, because no result is
            // checked, so AudioConversion never waits past the mp3 worker's end.
            _workerDone.Set();
        }

        private void ConvertAudioToOgg()
        {
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = Path.Combine(Html5ConverterConstants.SupportFilePath, "ffmpeg.exe"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = false
                }
            };
            // Encodes with libvorbis at quality 0, overwriting any existing ogg of the same name
            // because of -y.
            string commandLine = " -i \"" + _inFileName + "\" -y" +
                                 " -acodec libvorbis -q 0 \"" + Conversion.OutputHtmlFolder + "\\" + _outFileName +
                                 ".ogg\"";
            process.StartInfo.Arguments = commandLine;

            try
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("audio to ogg Conversion started");
                process.Start();
                lock (RunningProcesses) RunningProcesses.Add(process);
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("audio to ogg Conversion completed");
                process.WaitForExit();
            }
            catch
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Error("error in audio to ogg conversion");
            }
            // Removing under the lock keeps the list consistent with a cancel that may be
            // iterating it on another thread.
            lock (RunningProcesses) RunningProcesses.Remove(process);
            process.Close();
        }
    }
    
}
