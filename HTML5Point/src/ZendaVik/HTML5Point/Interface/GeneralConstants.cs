/*
 * Collects the shared constants of the conversion interface: file and folder names, extensions,
 * LMS course type labels, status and message texts, publish option labels, and web endpoints for
 * the online upload. It also adds a small helper that finds installation folders. The helper reads
 * the InstallFolder value from the local machine registry. It picks the Wow6432Node path or the
 * plain SOFTWARE path based on the pointer size of the running process. Lookup failures are
 * swallowed, so callers get null and must check for it.
 */
using System;

namespace ZendaVik.HTML5Point.Interface
{
    public class GeneralConstants
    {
        /// <summary>
        /// Unlike the const members, this field and the three message fields below are static and
        /// writable, so other code can replace their values at run time.
        /// </summary>
        public static string PlayerImage = "SupportFiles\\player.png"; //only for player test purpose. Full path must be set
        public const string SettingsXml = "Settings.xml"; //path of settings.xml file

        public static string MsgComfirmCancelling = "Are you sure you want to cancel conversion?";
        public static string MsgConversionCancelled = "Conversion has been cancelled.";
        public static string MsgConversionSuccess = "Conversion has been completed successfully.";
        /// <summary>
        /// These relative paths use Windows backslash separators and have no drive or root, so they
        /// resolve against whatever base folder they are joined to.
        /// </summary>
        public const string IconFolder = "Icon\\HTML5PointIcon.ico";
        public const string AutonRun = "AutoRun.inf"; //auto run file
        public const string PlayerSkinFolder = "Templates\\PlayerSkin";
        public const string PlayerSubFolder = "Templates\\PlayerSkin\\_players";
        public const string PublishedTempOutput = "pres.swf"; //temp ouput filename

        public const string SlideServeTempPath = "SlideServeFiles"; //temp folder name used to slideserve
        public const string PlayerXml = "Players.xml";
        public const string ProductName = "HTML5Point"; //product name to show in the status bar
        public const string DefaultOutputFolder = "HTML5Point Output"; //default output folder on application start.
        public const string PresentationName = "Presentation"; //default presentation name
        public const string ExtPpt2003 = ".ppt"; //powerpoint 2003 extension
        public const string ExtPpt2007UpperVer = ".pptx"; //powerpoint 2007 or upper version extension
        public const string ExtSwfFile = ".swf"; // swf extension
        public const string WindowsExplorer = "explorer.exe";
        public const string LmsTempFolder = "PFP_LMS_Package"; //temp output folder for LMS publishing
        public const string ExtZipFile = ".zip"; //zip extension
        public const string ExtHtmFile = ".htm"; //htm extension
        public const string UploadFolderPath = "TempUploadFiles"; //temp folder name to upload in slideserev

        //lms dropdown values
        public const string LmsCourseTypeAiccApi = "AICC [ API Binding]";
        /// <summary>
        /// Each course type label includes its bracketed edition or binding text exactly as shown,
        /// including the spaces inside the brackets.
        /// </summary>
        public const string LmsCourseTypeScorm12 = "SCORM 1.2";
        public const string LmsCourseTypeScorm20042 = "SCORM 2004 [ 2nd Edition ]";
        public const string LmsCourseTypeScorm20043 = "SCORM 2004 [ 3rd Edition ]";
        public const string LmsCourseTypeScorm20044 = "SCORM 2004 [ 4th Edition ]";

        //message strings
        public const string MsgConversionCompleted = "Conversion has been completed successfully.";
        public const string MsgPresentationSave = "Do you want to save presentation before conversion?";
        /// <summary>
        /// Names the same file as SettingsXml, so the message stays accurate only while the two
        /// agree.
        /// </summary>
        public const string MsgSettingsXmlNotFound = "The file 'Settings.xml' not found.";
        public const string MsgCancelledConversion = "Conversion aborted by user.";

        //Constatnts for SlideServe connection
       
        public const string LinkPfpCategoryList = "http://www.slideserve.com/PFPGetCategories.php";
        public const string LinkLoginPhpUrl = "http://www.slideserve.com/PFPlogin.php";
        public const string LinkCreateFolderPhpUrl = "http://www.slideserve.com/PFPCreateFolderUnderTmp.php";
        public const string LinkUpdateDbPhpUrl = "http://www.slideserve.com/PFPUpdateVideoTable.php";
        public const string LinkCategoryPhpUrl = "http://www.slideserve.com/PFPGetCategories.php";
        public const string LinkGuestPhpUrl = "http://www.slideserve.com/PFPguest.php";
        public const string LinkFtpInfoPhpUrl = "http://www.slideserve.com/PFPGetFTPInfo.php?uName=YOUR_USERNAME&pass=YOUR_PASSWORD";
        public const string LinkSsPresentationPath = "http://www.slideserve.com/presentation";

        /// <summary>
        /// The same name is the last entry of UploadingFilesList.
        /// </summary>
        public const string TranscriptFileName="transcript.txt";
        public const string MsgErrorInCreatingFolder="Failed to create folder on server";
        public const string MsgCancelPrompt = "Do you want to cancel the conversion?";
        public const string DlgCancelTitle = "Cancelling... please wait. ";

        public const string TempOutPutFolder = "Output"; // following constants are used to upload thumbnail
        public const string FirstSlideThumbnail = "FirstSlideThumb.swf";
        /// <summary>
        /// This is a single comma-separated string, so it must be split on commas to yield its four
        /// file names; pres.jpg and pres.swf match ThumbnailJpeg and PublishedTempOutput.
        /// </summary>
        public const string UploadingFilesList = "pres.jpg,pres.swf,presBG.swf,transcript.txt";
        public const string TempFolder = "Temp";
        public const string ThumbnailJpeg = "pres.jpg";
        public const string ThumbnailJpegTemp = "SSThumb.jpg";

        //Constants for showing slideSerwe 
        
        public const string SsLoginError = "Login Failed.";
        public const string SsLoginStatus = "Login to SlideServe...";
        public const string SsConnectingToServerStatus = "Connecting to server. Please wait...";
        public const string SsUpdatingServerDataBase = "Updating SlideServe...";
        public const string SsCompletedUploadingStaus = "Uploading has been completed successfully.";
        public const string SsUpdatingCategoryList = "Loading SlideServe category list. Please wait...";
        public const string MsgConnectionIsuue = "Unable to connect to the server. Please check your Internet connection.";

        /// <summary>
        /// The five labels name the publish destinations: local computer, CD package, LMS, the
        /// online sharing service, and an FTP folder.
        /// </summary>
        public const string LbPublishComputer = "Publish Presentation to My Computer";
        public const string LbPublishCd = "Publish Presentation to CD Package";
        public const string LbPublishLms = "Publish Presentation to LMS";
        public const string LbPublishSlideserve = "Publish Presentation to SlideServe Online";
        public const string LbPublishFtp = "Publish Presentation to FTP folder";

        public const string MsgEnterPresTitle = "Please enter presentation title.";
        public const string MsgEnterOutPutFileName = "Please enter the output filename.";
        public const string MsgEnterValidOutPut = "Please enter a valid output path.";
        public const string MsgCompleteLmsForm = "Please complete the LMS settings.";
        public const string MsgCompleteFtpForm = "Please complete the FTP details.";
        public const string MsgClosePres = "Please close PowerPoint and retry conversion.";
    }

    internal class Common
    {
        /// <summary>
        /// Returns the InstallFolder value from the product's key under HKEY_LOCAL_MACHINE. It
        /// returns null when the key is absent, when the value is absent, or when any read fails. A
        /// missing value makes ToString throw, and the empty catch turns that into null.
        /// </summary>
        public static string GetProductInstallPath()
        {
            String InstallFolder = null;
            try
            {
                bool Is64Bit = Is64BitOperatingSystem();
                // For example, when IntPtr.Size is 8 the lookup goes to the SOFTWARE\Wow6432Node
                // path, and when it is 4 it goes to the plain SOFTWARE path.
                string RegistryPath = Is64Bit ? "SOFTWARE\\Wow6432Node\\ZendaVik\\HTML5Point" : "SOFTWARE\\ZendaVik\\HTML5Point";   
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath);
                if (key != null)
                {
                    InstallFolder = key.GetValue("InstallFolder").ToString();
                    key.Close();   
                }

            }
            catch (Exception)
            {

            }
            return InstallFolder; 
        }

        /// <summary>
        /// Performs the same lookup as GetProductInstallPath but against the SDK key, with the same
        /// null result on any failure.
        /// </summary>
        public static string GetSdkInstallPath()
        {
            String InstallFolder = null;
            try
            {
                bool Is64Bit = Is64BitOperatingSystem();
                string RegistryPath = Is64Bit ? "SOFTWARE\\Wow6432Node\\ZendaVik\\HTML5PointSDK" : "SOFTWARE\\ZendaVik\\HTML5PointSDK";   
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryPath);
                if (key != null)
                {
                    InstallFolder = key.GetValue("InstallFolder").ToString();
                    key.Close();   
                }

            }
            catch (Exception)
            {

            }
            return InstallFolder;
        }

        /// <summary>
        /// Returns true when IntPtr.Size is 8 bytes, which is the pointer size of the running
        /// process; with 4-byte pointers it returns false.
        /// </summary>
        public static bool Is64BitOperatingSystem()
        {

            return IntPtr.Size == 8;

        }
    }
}
