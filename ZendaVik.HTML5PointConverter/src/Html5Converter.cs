using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using ZendaVik.Log;
using ZendaVik.DopPowerXmlCreator;

namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// Wrapper class for Conversion and PlayerOutline class
    /// </summary>
    public class Html5Converter
    {
        /// <summary>
        /// private variable to maintain status of conversion running or not
        /// </summary>
        private volatile bool _privateFlagConversionInProgress;

        /// <summary>
        /// private variable to maintain average slide's height
        /// </summary>
        internal static float PresentationHeight;

        /// <summary>
        /// private variable to maintain average slide's width
        /// </summary>
        internal static float PresentationWidth;

        /// <summary>
        /// private variable to decide cancellation of conversion
        /// </summary>
        internal static volatile bool CancelConversionFlag;

        /// <summary>
        /// Structure to hold path of background image files
        /// </summary>
        internal struct BackPath
        {
            /// <summary>
            /// Holds one background entry; BackgroundFilePath is replaced with a fresh list on each
            /// InitializeConversion.
            /// </summary>
            public string SourcePath;
            public int FileNumber;
        }

        /// <summary>
        /// private variable to hold path of background image files
        /// </summary>
        internal static List<BackPath> BackgroundFilePath;

        /// <summary>
        /// Conversion class object
        /// </summary>
        private Conversion _objConversion;

        private static readonly LogHelper LogHelper = new LogHelper(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Folder where html5 converter dll and converter app resides
        /// </summary>
        internal static string InstallFolderPath { get; private set; }

        /// <summary>
        /// Conversion settings
        /// </summary>
        public Html5ConverterSettings Settings { get; set; }

        /// <summary>
        /// last error message is stored
        /// </summary>
        public String LastError { get; private set; }

        /// <summary>
        /// Passed to OnConversionCompletion: Failed for code -2, Cancelled for -1 or for
        /// CancelConversion while idle, and Success for code 1.
        /// </summary>
        public enum ConversionStatus
        {
            Success,
            Failed,
            Cancelled
        }

        public event OnSlideConversionEndEventStatusDelegate OnSlideXmlConversionEnd;
        public delegate void OnSlideConversionEndEventStatusDelegate();

        public event OnPresentationConversionEndEventStatusDelegate OnConversionCompletion;
        public delegate void OnPresentationConversionEndEventStatusDelegate(ConversionStatus status);

        public event OnMediaConversionStartEventStatusDelegate OnMediaConversionStart;
        public event OnMediaConversionEndEventStatusDelegate OnMediaConversionEnd;
        public event OnSlideXmlConversionProgressEventStatusDelegate OnSlideXmlConversionProgress;

        /// <summary>
        /// These forwarders re-raise events from the Conversion object, so handlers attached to
        /// this class receive them; nothing is raised when no handler is attached.
        /// </summary>
        private void OnMediaConversionStartFromConversionClass(String mediaName)
        {
            if (OnMediaConversionStart != null)
            {
                OnMediaConversionStart(mediaName);
            }
        }

        private void OnMediaConversionEndFromConversionClass()
        {
            if (OnMediaConversionEnd != null)
            {
                OnMediaConversionEnd();
            }
        }

        private void OnSlideXmlConversionProgressFromConversionClass(int slideIndex, int shapeIndex, int totalShapeCount)
        {
            if (OnSlideXmlConversionProgress != null)
            {
                OnSlideXmlConversionProgress(slideIndex, shapeIndex, totalShapeCount);
            }
        }

        /// <summary>
        /// Html5Converter class constructor
        /// </summary>
        /// <param name="installfolderpath">Folder where html5 converter dll and converter app resides</param>
        public Html5Converter(String installfolderpath)
        {
            // The flag is static, so creating a new converter also clears a cancellation requested
            // on any other instance.
            CancelConversionFlag = false;
            InstallFolderPath = installfolderpath;
            // Must run before the SupportFilePath combine below, because both rewrite static
            // constants in place. A second constructor call would prefix the install folder again.
            setScormVariables();
            Html5ConverterConstants.SupportFilePath = Path.Combine(InstallFolderPath,
                                                                   Html5ConverterConstants.SupportFilePath);
            _objConversion = new Conversion();
            Settings = new Html5ConverterSettings();
            _objConversion.OnMediaConversionStart += OnMediaConversionStartFromConversionClass;
            _objConversion.OnMediaConversionEnd += OnMediaConversionEndFromConversionClass;
            _objConversion.OnSlideXmlConversionProgress += OnSlideXmlConversionProgressFromConversionClass;
        }

        /// <summary>
        /// Initialize HTML5 converter conversion
        /// </summary>
        /// <param name="outputFilePath">Output file path</param>
        /// <param name="slidesCount">Total slides count</param>
        /// <param name="font">Fonts</param>
        public void InitializeConversion(String outputFilePath, int slidesCount, Fonts font)
        {
            // Call once per output before ConvertSlide; the player outline is created here from
            // the slide count.
            LastError = String.Empty;
            // A new conversion is not stopped by the cancellation of an earlier one.
            CancelConversionFlag = false;
            //Re-Initializing BackgroundFilePath path structure
            BackgroundFilePath = new List<BackPath>();
            _objConversion.ObjPresentation.Fonts = font;
            _objConversion.Settings = Settings;
            _objConversion.OutputHtmlFile = outputFilePath;
            Html5ConverterConstants.OutputHtmlFilePath = outputFilePath;
            _objConversion.SlidesCount = slidesCount;
            _objConversion.CreatePlayerOutline();
        }
     

        /// <summary>
        /// Converts XML of one slide at a time
        /// </summary>
        /// <param name="slideXmlFilePath">Path of slide xml to be converted</param>
        /// <returns>status of conversion</returns>
        public int ConvertSlide(String slideXmlFilePath)
        {
            if (LogHelper.Logger.IsDebugEnabled)
                LogHelper.Logger.Info("ConvertSlide start slideXmlFilePath is: " + slideXmlFilePath);
            // When a cancellation is already pending, returns -1 without raising
            // OnConversionCompletion.
            if (CancelConversionFlag)
            {
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("ConvertSlide start CancelConversionFlag is: " + CancelConversionFlag);
                return -1;
            }
            // While this flag is set, CancelConversion kills ffmpeg instead of reporting Cancelled
            // itself.
            _privateFlagConversionInProgress = true;
            int exitCodeConversion;
            // The page's script and styles are written with invariant numbers (0.75, not 0,75),
            // whatever the caller's culture.
            CultureInfo callerCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                exitCodeConversion = _objConversion.ConvertSlide(slideXmlFilePath);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                exitCodeConversion = -2;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = callerCulture;
            }
            _privateFlagConversionInProgress = false;
            switch (exitCodeConversion)
            {
                case -2:
                    if (OnConversionCompletion != null)
                    {
                        OnConversionCompletion(ConversionStatus.Failed);
                    }
                    break;
                case -1:
                    if (OnConversionCompletion != null)
                    {
                        OnConversionCompletion(ConversionStatus.Cancelled);
                    }
                    break;
                case 0:
                    if (OnSlideXmlConversionEnd != null)
                    {
                        OnSlideXmlConversionEnd();
                    }
                    break;
                case 1:
                    // Finishing steps run only on code 1: the doctype is added before SCORM
                    // packaging, and Success is raised after both.
                    _objConversion.AddDoctypeToOutput();

                    if (Settings.ScormOutput)
                    {
                        CallScorm();
                    }
                    if (OnConversionCompletion != null)
                    {
                        OnConversionCompletion(ConversionStatus.Success);
                    }
                    break;
            }
            if (LogHelper.Logger.IsDebugEnabled)
                LogHelper.Logger.Info("Conversion end return value is: " + exitCodeConversion);
            return exitCodeConversion;
        }

       
     
        private void setScormVariables()
        {
            Html5ConverterConstants.InstallFolderPathScorm = InstallFolderPath;
            Html5ConverterConstants.ScriptPathAicc = Path.Combine(Html5ConverterConstants.InstallFolderPathScorm, Html5ConverterConstants.ScriptPathAicc);
            Html5ConverterConstants.ScriptPath2 = Path.Combine(Html5ConverterConstants.InstallFolderPathScorm, Html5ConverterConstants.ScriptPath2);
            Html5ConverterConstants.ScriptPath2004 = Path.Combine(Html5ConverterConstants.InstallFolderPathScorm, Html5ConverterConstants.ScriptPath2004);
           
        }
      

        /// <summary>
        /// Wrapper function to call scorm dll function
        /// </summary>
        private void CallScorm()
        {
            // The output folder is found by removing the file name from the end of the full path.
            string fileName = Path.GetFileName(Html5ConverterConstants.OutputHtmlFilePath);
            if (string.IsNullOrEmpty(fileName)) fileName = "";
            String outputFolder = Html5ConverterConstants.OutputHtmlFilePath.Remove(Html5ConverterConstants.OutputHtmlFilePath.Length - fileName.Length);
            ScormHandler objScorm = new ScormHandler(Settings);
            objScorm.PackageForLms(Html5ConverterConstants.OutputHtmlFilePath, outputFolder);
        }

        /// <summary>
        /// Method to cancel the conversion
        /// </summary>
        public void CancelConversion()
        {
            // Setting the flag makes later ConvertSlide calls return -1 until the next
            // InitializeConversion. When idle, Cancelled is raised straight away; when a slide is
            // converting, only ffmpeg is killed and the slide's return code decides which event is
            // raised.
            CancelConversionFlag = true;
            if (!_privateFlagConversionInProgress)
            {
                if (OnConversionCompletion != null)
                {
                    OnConversionCompletion(ConversionStatus.Cancelled);
                }
                return;
            }
            CancelConversionSupportffmpeg();
        }

        /// <summary>
        /// Method to cancel the ffmpeg.exe process if cancellation was done at the time of media conversion
        /// </summary>
        private void CancelConversionSupportffmpeg()
        {
            // Only the ffmpeg processes that MediaConverter started and that still run are killed,
            // and one Kill that throws does not keep the others running.
            lock (MediaConverter.RunningProcesses)
            {
                foreach (Process processInstance in MediaConverter.RunningProcesses)
                {
                    try
                    {
                        processInstance.Kill();
                        if (LogHelper.Logger.IsDebugEnabled)
                            LogHelper.Logger.Info("Successfully killed one process ffmpeg.exe");
                    }
                    catch (Exception e)
                    {
                        if (LogHelper.Logger.IsDebugEnabled)
                            LogHelper.Logger.Error("Could not kill process ffmpeg.exe:" + e.Message);
                    }
                }
                if (LogHelper.Logger.IsDebugEnabled)
                    LogHelper.Logger.Info("Successfully killed all process ffmpeg.exe");
            }
        }
    }
}
