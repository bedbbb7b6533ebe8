using System.Collections.Generic;
using ZendaVik.DopPowerXmlCreator;
using ZendaVik.HTML5PointConverter;

namespace ZendaVik.HTML5Point.Interface
{
    /// <summary>
    /// The exported presentation and the conversion settings that the add-in hands to the
    /// conversion program, XML-serializable.
    /// </summary>
    public class HTML5PointSettings
    {
        /// <summary>The slide XML files of the presentation, in order.</summary>
        public List<string> SlideXmlFiles { get; set; } = new List<string>();

        /// <summary>Font faces embedded in the presentation.</summary>
        public Fonts Fonts { get; set; } = new Fonts();

        /// <summary>Folder the output is written to.</summary>
        public string OutputFolder { get; set; }

        /// <summary>Settings of the converter.</summary>
        public Html5ConverterSettings ConverterSettings { get; set; } = new Html5ConverterSettings();
    }
}
