using System.Collections.Generic;

namespace ZendaVik.DopPowerXmlCreator
{
    /// <summary>
    /// The presentation being converted.
    /// </summary>
    public class Presentation
    {
        /// <summary>Font faces embedded in the presentation.</summary>
        public Fonts Fonts { get; set; } = new Fonts();
    }

    /// <summary>
    /// Font faces embedded in a presentation.
    /// </summary>
    public class Fonts
    {
        public List<EmbeddedFont> Faces { get; set; } = new List<EmbeddedFont>();

        /// <summary>
        /// The face of the named font with the given decoration, or null.
        /// </summary>
        public EmbeddedFont this[string name, Decoration decoration]
        {
            get { return Faces.Find(face => face.Name == name && face.Decoration == decoration); }
        }
    }

    /// <summary>
    /// One embedded font face.
    /// </summary>
    public class EmbeddedFont
    {
        public string Name { get; set; }

        public Decoration Decoration { get; set; }

        /// <summary>Path of the face's .eot file.</summary>
        public string Path { get; set; }
    }
}
