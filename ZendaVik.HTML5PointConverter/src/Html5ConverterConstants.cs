namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// Paths and file names of the converter. Html5Converter and Conversion rewrite the relative
    /// paths into full paths under the install folder.
    /// </summary>
    public static class Html5ConverterConstants
    {
        /// <summary>Name of the LMS runtime script, which defines loadSCO() and unloadSCO(status).</summary>
        public static string ScormScriptName = "lmsruntime.js";

        /// <summary>Name of the LMS API wrapper that the LMS SDK puts into every package.</summary>
        public static string ScormScriptApiWrapperName = "APIWrapper.js";

        /// <summary>Folder of the player's support files, under the install folder.</summary>
        public static string SupportFilePath = "SupportFiles";

        /// <summary>The output page of the current conversion.</summary>
        public static string OutputHtmlFilePath;

        /// <summary>Install folder used for the LMS scripts.</summary>
        public static string InstallFolderPathScorm;

        /// <summary>Runtime script of AICC packages (API binding, the same API as SCORM 1.2).</summary>
        public static string ScriptPathAicc = "SupportFiles\\Lms\\Api12\\" + ScormScriptName;

        /// <summary>Runtime script of SCORM 1.2 packages.</summary>
        public static string ScriptPath2 = "SupportFiles\\Lms\\Api12\\" + ScormScriptName;

        /// <summary>Runtime script of SCORM 2004 packages.</summary>
        public static string ScriptPath2004 = "SupportFiles\\Lms\\Api2004\\" + ScormScriptName;
    }
}
