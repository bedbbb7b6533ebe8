using System;
using System.IO;
using System.Xml.Serialization;

namespace ZendaVik.HTML5Point.Interface
{
    /// <summary>
    /// Reads objects from their XmlSerializer form.
    /// </summary>
    public class XmlHandler
    {
        /// <summary>
        /// Reads an object of the given type from an XML file.
        /// </summary>
        /// <param name="path">Path of the XML file.</param>
        /// <param name="type">Type of the object.</param>
        /// <returns>The object read.</returns>
        public static object DeSerializeAndLoadFromXml(string path, Type type)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
