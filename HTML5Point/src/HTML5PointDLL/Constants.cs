/*
 * Holds fixed user-facing message texts for the conversion workflow, together with the product
 * name and the registry key paths under which the product and its SDK are looked up.
 */
using System;

namespace HTML5PointDLL
{
    class Constants
    {
        public const String MsgConversionSuccess = "Conversion has been completed successfully.";
        public const String MsgPreviewCreateFailed = "Preview counld not be created.";
        public const String MsgEmptyTitle = "Please provide a valid name for the course.";
        public const String MsgConversionCancelled = "Conversion has been cancelled.";
        public const String MsgNoPresentationInPowerPoint = "There is no presentation to be converted.";
        public const String MsgNoSlideInPowerPoint = "There is no slide in the presentation.";
        /// <summary>
        /// The embedded newline splits the prompt into a statement and a yes/no question, so it
        /// suits a confirmation dialog rather than a plain notice.
        /// </summary>
        public const String MsgFileorFolderAlreadyExists = "The file or folder already exists.\nDo you want to replace it?";
        public const String MsgProvideNameforPresentation = "Please provide a name for the presentation.";
        public const String MsgDeletionofPreviousConvertedFilesFailed = "The action cannot be completed because the folder or file in output is open or is used by another program. \n\nClose that program or folder and try again.";
        public const String MsgOpenFoldertoSave = "Open a folder to save the converted presenation.";
        public const String MsgEmptyPath = "Please provide a valid path for the course.";
        public const String MsgComfirmCancelling = "Are you sure you want to cancel conversion?";

        public const String ProductName = "HTML5Point";
        public const String ProductRegistryPath32Bit = "SOFTWARE\\ZendaVik\\HTML5Point";
        /// <summary>
        /// The 64-bit paths insert Wow6432Node, the registry branch where 64-bit Windows keeps keys
        /// written by 32-bit software, while the 32-bit paths point at the plain SOFTWARE branch.
        /// </summary>
        public const String ProductRegistryPath64Bit = "SOFTWARE\\Wow6432Node\\ZendaVik\\HTML5Point";
        public const String SdkRegistryPath32Bit = "SOFTWARE\\ZendaVik\\HTML5PointSDK";
        public const String SdkRegistryPath64Bit = "SOFTWARE\\Wow6432Node\\ZendaVik\\HTML5PointSDK"; 
        public const String SdkRegistryPath = "";
    }
}
