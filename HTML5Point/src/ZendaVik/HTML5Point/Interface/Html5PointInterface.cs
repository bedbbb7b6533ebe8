namespace ZendaVik.HTML5Point.Interface
{
    /// <summary>
    /// What the conversion program is asked to publish.
    /// </summary>
    public class Html5PointInterface
    {
        /// <summary>
        /// Output of a conversion.
        /// </summary>
        public enum OutPutType
        {
            /// <summary>The HTML5 page and its folder, in the output folder.</summary>
            Html5,

            /// <summary>The LMS package of the page, in the output folder.</summary>
            Lms
        }
    }
}
