using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ZendaVik.DopPowerXmlCreator
{
    /// <summary>
    /// One exported slide, read from the XmlSerializer form of this class (root element Slide).
    /// </summary>
    public class Slide
    {
        /// <summary>Slide width in pixels.</summary>
        public float Width { get; set; }

        /// <summary>Slide height in pixels.</summary>
        public float Height { get; set; }

        /// <summary>Picture of the slide's background.</summary>
        public string BackgroundImgPath { get; set; }

        /// <summary>Speaker notes of the slide.</summary>
        public string Notes { get; set; } = "";

        /// <summary>Shapes in z-order.</summary>
        public List<Shape> Shapes { get; set; } = new List<Shape>();

        /// <summary>Timing and effects of the slide.</summary>
        public TimeLine TimeLine { get; set; } = new TimeLine();

        /// <summary>Transition into the slide.</summary>
        public Transition Transition { get; set; } = new Transition();

        /// <summary>
        /// Loads the slide from its XML file. Relative file paths in it are taken relative to the
        /// file's folder, and each effect's Shape is the slide's shape whose Id is its ShapeId.
        /// </summary>
        /// <param name="path">Path of the slide XML file.</param>
        public void Open(string path)
        {
            Slide read;
            using (FileStream stream = File.OpenRead(path))
            {
                read = (Slide)new XmlSerializer(typeof(Slide)).Deserialize(stream);
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Width = read.Width;
            Height = read.Height;
            BackgroundImgPath = FullPath(folder, read.BackgroundImgPath);
            Notes = read.Notes;
            Shapes = read.Shapes;
            TimeLine = read.TimeLine;
            Transition = read.Transition;
            foreach (Shape shape in Shapes)
            {
                shape.Image.FileName = FullPath(folder, shape.Image.FileName);
                shape.Video.FilePath = FullPath(folder, shape.Video.FilePath);
                shape.Audio.FilePath = FullPath(folder, shape.Audio.FilePath);
            }
            foreach (EffectGroup group in TimeLine.DopSequence.EffectGroups)
            {
                foreach (Effect effect in group.Effects)
                {
                    effect.SoundFile = FullPath(folder, effect.SoundFile);
                    effect.Shape = Shapes.Find(shape => shape.Id == effect.ShapeId);
                }
            }
        }

        private static string FullPath(string folder, string path)
        {
            return string.IsNullOrEmpty(path) || Path.IsPathRooted(path) ? path : Path.Combine(folder, path);
        }
    }

    /// <summary>
    /// One shape of a slide: its picture, media, text and the first effect applied to it.
    /// </summary>
    public class Shape
    {
        /// <summary>Shape id (digits), unique on the slide.</summary>
        public string Id { get; set; }

        public ShapeType Type { get; set; }

        /// <summary>Link target: "#n" for slide n, else a URL.</summary>
        public string HyperLink { get; set; }

        /// <summary>What the shape's effects animate; null when it has none.</summary>
        public EffectAppliedTo? EffectAppliedTo { get; set; }

        public TextAnimation TextAnimation { get; set; }

        public AnimType FirstAnimType { get; set; }

        /// <summary>True when the shape is shown before its first effect runs.</summary>
        public DopTriState PlaceFirst { get; set; }

        public float Top { get; set; }

        public float Left { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>Picture of the shape.</summary>
        public ShapeImage Image { get; set; } = new ShapeImage();

        /// <summary>Video of a video shape.</summary>
        public MediaFile Video { get; set; } = new MediaFile();

        /// <summary>Sound of an audio shape.</summary>
        public MediaFile Audio { get; set; } = new MediaFile();

        public TextFrame TextFrame { get; set; } = new TextFrame();
    }

    /// <summary>
    /// Picture file of a shape and where it stands on the slide.
    /// </summary>
    public class ShapeImage
    {
        public string FileName { get; set; }

        public float Top { get; set; }

        public float Left { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    /// <summary>
    /// Video or sound file of a media shape.
    /// </summary>
    public class MediaFile
    {
        public string FilePath { get; set; } = "";
    }

    /// <summary>
    /// Text of a shape.
    /// </summary>
    public class TextFrame
    {
        public TextRange TextRange { get; set; } = new TextRange();
    }

    /// <summary>
    /// Paragraphs of a shape's text.
    /// </summary>
    public class TextRange
    {
        public List<Paragraph> Paragraphs { get; set; } = new List<Paragraph>();
    }

    /// <summary>
    /// One paragraph, placed on the slide.
    /// </summary>
    public class Paragraph
    {
        public float Top { get; set; }

        public float Left { get; set; }

        public DopTriState PlaceFirst { get; set; }

        public List<Word> Words { get; set; } = new List<Word>();
    }

    /// <summary>
    /// One word, placed on the slide.
    /// </summary>
    public class Word
    {
        public float Top { get; set; }

        public float Left { get; set; }

        public List<TextField> TextFields { get; set; } = new List<TextField>();
    }

    /// <summary>
    /// A run of text with one format, placed on the slide.
    /// </summary>
    public class TextField
    {
        public float Top { get; set; }

        public float Left { get; set; }

        /// <summary>Rotation in degrees.</summary>
        public float RotationAngle { get; set; }

        public string Text { get; set; } = "";

        public string HyperLink { get; set; }

        public Format Format { get; set; } = new Format();
    }
}
