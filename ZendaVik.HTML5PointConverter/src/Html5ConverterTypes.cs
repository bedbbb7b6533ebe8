namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// Reports that media conversion has ended.
    /// </summary>
    public delegate void OnMediaConversionEndEventStatusDelegate();

    /// <summary>
    /// Reports media conversion progress.
    /// </summary>
    /// <param name="mediaName">Name of media asset.</param>
    public delegate void OnMediaConversionStartEventStatusDelegate(string mediaName);

    /// <summary>
    /// Reports slide conversion progress.
    /// </summary>
    /// <param name="slideIndex">current slide index.</param>
    /// <param name="shapeIndex">current shape index.</param>
    /// <param name="totalShapeCount">Total shap count on the slide.</param>
    public delegate void OnSlideXmlConversionProgressEventStatusDelegate(int slideIndex, int shapeIndex,int totalShapeCount);

    /// <summary>
    /// Scorm types supported for lms packaging.
    /// </summary>
    public enum ScormType
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Scorm 1.2
        /// </summary>
        Scorm1Point2,

        /// <summary>
        /// 1.3 Content Packaging 2Nd Edition 1.2 API (binding)
        /// </summary>
        Scorm2NdEdition2004 = 2,

        /// <summary>
        /// 1.3 Content Packaging 3Rd Edition 1.2 API (binding)
        /// </summary>
        Scorm3RdEdition2004,

        /// <summary>
        /// 1.3 Content Packaging 4Th Edition 1.2 API (binding)
        /// </summary>
        Scorm4ThEdition2004,

        /// <summary>
        /// AICC/CMI 2.0
        /// </summary>
        AiccApiBinding
    }
}
