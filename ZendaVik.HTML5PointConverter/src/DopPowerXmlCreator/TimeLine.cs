using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZendaVik.DopPowerXmlCreator
{
    /// <summary>
    /// Timing of a slide: auto advance and its effect sequence.
    /// </summary>
    public class TimeLine
    {
        public bool AutoMode { get; set; }

        /// <summary>Seconds before the slide advances by itself in auto mode.</summary>
        public float AutoAdvanceDuration { get; set; }

        public DopSequence DopSequence { get; set; } = new DopSequence();
    }

    /// <summary>
    /// Transition into a slide.
    /// </summary>
    public class Transition
    {
        /// <summary>Transition name; null for none.</summary>
        public string EffectName { get; set; }

        /// <summary>Duration in seconds.</summary>
        public float Speed { get; set; }

        public int Direction { get; set; }
    }

    /// <summary>
    /// The effect groups of a slide, each started by one click or by the previous one.
    /// </summary>
    public class DopSequence
    {
        public List<EffectGroup> EffectGroups { get; set; } = new List<EffectGroup>();

        /// <summary>Seconds to wait after the last group.</summary>
        public float DelayAtEndOfSlide { get; set; }
    }

    /// <summary>
    /// Effects that run together.
    /// </summary>
    public class EffectGroup
    {
        public List<Effect> Effects { get; set; } = new List<Effect>();

        /// <summary>Seconds before the group starts.</summary>
        public float AutoAdvanceDelay { get; set; }

        /// <summary>Seconds the group runs.</summary>
        public float Duration { get; set; }
    }

    /// <summary>
    /// One animation effect on a shape, its text or one paragraph.
    /// </summary>
    public class Effect
    {
        public StartType Start { get; set; }

        public EffectAppliedTo EffectAppliedTo { get; set; }

        public string ShapeId { get; set; }

        /// <summary>The slide's shape whose Id is ShapeId, set when the slide is opened.</summary>
        [XmlIgnore]
        public Shape Shape { get; set; }

        /// <summary>Delay in seconds.</summary>
        public float DopDelay { get; set; }

        /// <summary>Duration in seconds.</summary>
        public float Speed { get; set; }

        /// <summary>Seconds between letters or words.</summary>
        public float DelayBetWeenLettersOrWords { get; set; }

        public int RepeatCount { get; set; }

        public TextAnimation TextAnimation { get; set; }

        /// <summary>Paragraph number (from 1) of a paragraph effect.</summary>
        public int ParagarphIndex { get; set; }

        /// <summary>Sound played with the effect.</summary>
        public string SoundFile { get; set; }

        public AnimType AnimType { get; set; }

        public string Name { get; set; } = "";

        public string Direction { get; set; }

        public bool AutoReverse { get; set; }

        public ExtraInfo ExtraInfo { get; set; } = new ExtraInfo();

        public string MotionPathData { get; set; }

        public bool ReversePathDirection { get; set; }

        /// <summary>Media settings of a video or audio effect.</summary>
        public MediaEffect MediaEffect { get; set; }
    }

    /// <summary>
    /// Values of an emphasis effect.
    /// </summary>
    public class ExtraInfo
    {
        public float By { get; set; }

        public float ByX { get; set; }

        public float ByY { get; set; }

        public float To { get; set; }

        /// <summary>Target color as ARGB.</summary>
        public uint ToColor { get; set; }
    }

    /// <summary>
    /// Media settings of a video or audio effect.
    /// </summary>
    [XmlInclude(typeof(VideoEffect)), XmlInclude(typeof(AudioEffect))]
    public abstract class MediaEffect
    {
        /// <summary>Number of slides after which the media stops.</summary>
        public int StopPlayingAfterSlide { get; set; }
    }

    /// <summary>
    /// Media settings of a video effect.
    /// </summary>
    public class VideoEffect : MediaEffect
    {
    }

    /// <summary>
    /// Media settings of an audio effect.
    /// </summary>
    public class AudioEffect : MediaEffect
    {
    }
}
