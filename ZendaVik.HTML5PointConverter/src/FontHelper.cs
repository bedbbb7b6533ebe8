using System.Collections.Generic;
using System.IO;
using ZendaVik.DopPowerXmlCreator;

namespace ZendaVik.HTML5PointConverter
{
    /// <summary>
    /// Writes the embedded font faces that the page uses into its folder.
    /// </summary>
    internal class FontHelper
    {
        private static readonly string[] Suffixes = { "r", "b", "i", "bi" };

        /// <summary>
        /// For each face flagged "t" in the records (font name, then regular, bold, italic and bold
        /// italic flags), copies the face's .eot file into the output folder as
        /// &lt;name without spaces&gt;&lt;r|b|i|bi&gt;.eot, the file the page's @font-face rule names.
        /// </summary>
        /// <param name="fonts">Embedded faces of the presentation.</param>
        /// <param name="fontDetails">Records of five entries each.</param>
        public void FontHandler(Fonts fonts, List<string> fontDetails)
        {
            for (int i = 0; i < fontDetails.Count; i += 5)
            {
                for (int j = 1; j < 5; j++)
                {
                    EmbeddedFont face = fonts[fontDetails[i], (Decoration)(j - 1)];
                    if (fontDetails[i + j] == "t" && face != null)
                    {
                        File.Copy(face.Path, Path.Combine(Conversion.OutputHtmlFolder,
                            fontDetails[i].Replace(" ", string.Empty) + Suffixes[j - 1] + ".eot"), true);
                    }
                }
            }
        }
    }
}
