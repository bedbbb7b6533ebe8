namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// User settings of one conversion, XML-serializable.
    /// </summary>
    public class Html5ConverterSettings
    {
        /// <summary>Package the page for an LMS.</summary>
        public bool ScormOutput { get; set; }

        /// <summary>Add the notes panel.</summary>
        public bool ShowNotes { get; set; }

        /// <summary>Embed the presentation's font faces.</summary>
        public bool EmbedFont { get; set; }

        /// <summary>Show the next, play and previous buttons.</summary>
        public bool ShowDesktopNavigationButton { get; set; }

        /// <summary>Scale the slides to the browser window.</summary>
        public bool FitToWindow { get; set; }

        /// <summary>Scale of the slides in percent when not fitted to the window.</summary>
        public int OutputWindowScale { get; set; }

        /// <summary>Page background color as ARGB.</summary>
        public uint BackgroundColor { get; set; }

        /// <summary>LMS course title.</summary>
        public string CourseTitle { get; set; }

        /// <summary>LMS course description.</summary>
        public string Description { get; set; }

        /// <summary>LMS course keywords.</summary>
        public string Keywords { get; set; }

        /// <summary>LMS lesson title.</summary>
        public string LessonTitle { get; set; }

        /// <summary>LMS standard of the package.</summary>
        public ScormType ScormType { get; set; }

        /// <summary>Score in percent that passes the lesson.</summary>
        public int MasteryScore { get; set; }

        /// <summary>Time allowed for the lesson, as hh:mm:ss.</summary>
        public string MaxTimeAllowed { get; set; }
    }
}
