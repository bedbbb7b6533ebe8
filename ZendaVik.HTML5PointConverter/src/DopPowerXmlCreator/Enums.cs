namespace ZendaVik.DopPowerXmlCreator
{
    public enum ShapeType
    {
        Image,
        Video,
        Audio,
        ImageWithText,
        Text
    }

    public enum EffectAppliedTo
    {
        Shape,
        Text,
        ShapeAndText,
        ParagraphText
    }

    public enum TextAnimation
    {
        ByTextField,
        ByWords,
        ByParagraphs
    }

    public enum AnimType
    {
        /// <summary>
        /// NoAnimation is the first member, so it is the value of an AnimType that was never set.
        /// </summary>
        NoAnimation,
        Entrance,
        Emphasis,
        Exit,
        MotionPath,
        VideoPlay,
        VideoPause,
        VideoStop,
        AudioPlay,
        AudioPause,
        AudioStop
    }

    /// <summary>
    /// Despite the name it has two members; False, the first, is what an unset field holds.
    /// </summary>
    public enum DopTriState
    {
        False,
        True
    }

    public enum StartType
    {
        OnClick,
        WithPrevious,
        AfterPrevious
    }

    public enum Decoration
    {
        Regular,
        Bold,
        Italic,
        BoldItalic
    }
}
