using ZendaVik.PowerFlashPointSDK.LMSsupport;

namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// Builds one LMS course zip from a converted HTML file and the folder beside it, then deletes
    /// the converter's output HTML and folder.
    /// </summary>
    internal class ScormHandler
    {
        #region Private Variables
        /// <summary>
        /// User Defined Settings from UI.
        /// </summary>
        private Html5ConverterSettings _html5ConverterSettings;

        #endregion Private Variables

        #region Public Constructor

        /// <summary>
        /// Constructor to initialze components with settings.
        /// </summary>
        /// <param name="Settings">Html5ConverterSettings object containing converter related settings.</param>
        public ScormHandler(Html5ConverterSettings Settings)
        {
            // The shared settings object is kept, not copied, so later changes to it affect the
            // next PackageForLms call.
            _html5ConverterSettings = Settings;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to handle LMS Packaging.
        /// </summary>
        /// <param name="scormInputPath">Input Html file path.</param>
        /// <param name="scormOutputPath">Folder in which to create package.</param>
        public void PackageForLms(string scormInputPath, string scormOutputPath)
        {
            //Initialize required objects of LMS SDK.
            LMSCourseAuthor courseAuthor = new LMSCourseAuthor();

            //Set user defined values in LMS objects.
            courseAuthor.SetDestinationPath(scormOutputPath);
            // These values must be set before CreateCourse, which writes them into the package.
            courseAuthor.CourseTitle = _html5ConverterSettings.CourseTitle;
            courseAuthor.Description = _html5ConverterSettings.Description;
            courseAuthor.Keywords = _html5ConverterSettings.Keywords;
            //Set course type as per selected SCORM type.
            switch (_html5ConverterSettings.ScormType)
            {

                // ScormType.None has no case, so the SDK keeps its default course type for it.
                case ScormType.Scorm4ThEdition2004:
                    courseAuthor.SetCourseType(CourseType.Type.IMS_SCORM_2004_4th_Edition);
                    break;
                case ScormType.Scorm3RdEdition2004:
                    courseAuthor.SetCourseType(CourseType.Type.IMS_SCORM_2004_3rd_Edition);
                    break;
                case ScormType.Scorm2NdEdition2004:
                    courseAuthor.SetCourseType(CourseType.Type.IMS_SCORM_2004_2nd_Edition);
                    break;
                case ScormType.Scorm1Point2:
                    courseAuthor.SetCourseType(CourseType.Type.SCORM_1_2);
                    break;
                case ScormType.AiccApiBinding:
                    courseAuthor.SetCourseType(CourseType.Type.AICC);
                    break;
            }
            //Create new course item.
            LMSCourseItemDetails lmsCourseItem = new LMSCourseItemDetails()
            {
                LessonTitle = _html5ConverterSettings.LessonTitle,
                MasteryScore = _html5ConverterSettings.MasteryScore,
                MaxTimeAllowed = _html5ConverterSettings.MaxTimeAllowed
            };
            //Add new course item
            courseAuthor.AddNewCourseItem(lmsCourseItem);
          
            //Extract file name
            string fileName = System.IO.Path.GetFileNameWithoutExtension(scormInputPath);
            string fileExt = System.IO.Path.GetExtension(scormInputPath);
            // GetExtension returns null only for a null path, so this exits before any resource is
            // added or the course is created.
            if (fileExt == null) return;
            //Exract directory path.
            string folderPath = scormInputPath.Remove(scormInputPath.Length - fileExt.Length);
            //Set main resource path
            courseAuthor.SetMainResourse(scormInputPath, "");
            //Add files of folder as resource
            courseAuthor.AddResourceFromFolderRecursive(folderPath, true);
            // Exactly one runtime script is added, matching the course type set above;
            // ScormType.None adds none and sets no course type.
            if (_html5ConverterSettings.ScormType == ScormType.AiccApiBinding)
            {
                courseAuthor.AddCourseResource(Html5ConverterConstants.ScriptPathAicc, "");
            }
            if (_html5ConverterSettings.ScormType == ScormType.Scorm1Point2)
            {
                courseAuthor.AddCourseResource(Html5ConverterConstants.ScriptPath2, "");
            }
            if (_html5ConverterSettings.ScormType == ScormType.Scorm2NdEdition2004 ||
                _html5ConverterSettings.ScormType == ScormType.Scorm3RdEdition2004 ||
                _html5ConverterSettings.ScormType == ScormType.Scorm4ThEdition2004)
            {
                courseAuthor.AddCourseResource(Html5ConverterConstants.ScriptPath2004, "");
            }

            //Create course.
            if (fileName != null)
            {
                // The zip takes the input file's base name, so converting two inputs with the same
                // name into one output folder targets the same zip path.
                courseAuthor.CreateCourse(System.IO.Path.Combine(scormOutputPath, fileName) + ".zip");
            }

            //Delete the html file and its folder used for packaging.
            System.IO.File.Delete(Html5ConverterConstants.OutputHtmlFilePath);
            // Removes the folder named like the output HTML file without ".html"; throws if that
            // folder is absent, after the zip is already written.
            System.IO.Directory.Delete(Conversion.OutputHtmlFolder, true);
        }

        #endregion Public Methods
    }
}
