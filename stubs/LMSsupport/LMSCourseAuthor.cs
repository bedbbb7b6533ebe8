// Stand-in for the maker's LMS packaging SDK (ZendaVik.PowerFlashPointSDK.LMSsupport), which no
// package registry serves: only the members that the converter calls. It writes a real course zip:
// the main page, the added resources, the course description of the chosen standard and the LMS
// API wrapper.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace ZendaVik.PowerFlashPointSDK.LMSsupport
{
    /// <summary>
    /// LMS standards a course can be packaged for.
    /// </summary>
    public class CourseType
    {
        public enum Type
        {
            SCORM_1_2,
            IMS_SCORM_2004_2nd_Edition,
            IMS_SCORM_2004_3rd_Edition,
            IMS_SCORM_2004_4th_Edition,
            AICC
        }
    }

    /// <summary>
    /// The lesson of a course.
    /// </summary>
    public class LMSCourseItemDetails
    {
        public string LessonTitle { get; set; }

        /// <summary>Score in percent that passes the lesson.</summary>
        public int MasteryScore { get; set; }

        /// <summary>Time allowed, as hh:mm:ss.</summary>
        public string MaxTimeAllowed { get; set; }
    }

    /// <summary>
    /// Collects a course's files and settings and writes its zip.
    /// </summary>
    public class LMSCourseAuthor
    {
        private const string ApiWrapperName = "APIWrapper.js";
        private readonly List<KeyValuePair<string, string>> _resources = new List<KeyValuePair<string, string>>();
        private readonly List<LMSCourseItemDetails> _items = new List<LMSCourseItemDetails>();
        private CourseType.Type _type = CourseType.Type.SCORM_1_2;
        private string _mainResource;

        public string CourseTitle { get; set; }

        public string Description { get; set; }

        public string Keywords { get; set; }

        /// <summary>Folder the course is written to; CreateCourse takes the zip's full path.</summary>
        public void SetDestinationPath(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void SetCourseType(CourseType.Type type)
        {
            _type = type;
        }

        public void AddNewCourseItem(LMSCourseItemDetails item)
        {
            _items.Add(item);
        }

        /// <summary>The page the LMS launches.</summary>
        public void SetMainResourse(string file, string folderInZip)
        {
            _mainResource = Combine(folderInZip, FileName(file));
            AddCourseResource(file, folderInZip);
        }

        /// <summary>Adds the folder's files under the folder's own name.</summary>
        public void AddResourceFromFolderRecursive(string folder, bool recursive)
        {
            string root = Path.GetDirectoryName(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar));
            foreach (string file in Directory.GetFiles(folder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                string relative = Path.GetDirectoryName(Path.GetFullPath(file)).Substring(root.Length + 1);
                AddCourseResource(file, relative);
            }
        }

        public void AddCourseResource(string file, string folderInZip)
        {
            _resources.Add(new KeyValuePair<string, string>(file, Combine(folderInZip, FileName(file))));
        }

        /// <summary>Writes the course zip, replacing any file of that name.</summary>
        public void CreateCourse(string zipPath)
        {
            File.Delete(zipPath);
            string name = Path.GetFileNameWithoutExtension(zipPath);
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> resource in _resources)
                {
                    zip.CreateEntryFromFile(resource.Key, resource.Value);
                }
                AddText(zip, ApiWrapperName, ApiWrapper());
                if (_type == CourseType.Type.AICC)
                {
                    AddAiccFiles(zip, name);
                }
                else
                {
                    WriteManifest(zip.CreateEntry("imsmanifest.xml").Open());
                }
            }
        }

        /// <summary>The file's name, also from a Windows path.</summary>
        private static string FileName(string file)
        {
            return Path.GetFileName(file.Replace('\\', '/'));
        }

        private static string Combine(string folder, string file)
        {
            return string.IsNullOrEmpty(folder) ? file : folder.Replace('\\', '/') + "/" + file;
        }

        private static void AddText(ZipArchive zip, string entry, string text)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open(), new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        /// <summary>Script defining getAPI(), which finds the LMS's API object or returns null.</summary>
        private string ApiWrapper()
        {
            string api = _type == CourseType.Type.SCORM_1_2 || _type == CourseType.Type.AICC ? "API" : "API_1484_11";
            return "function findAPI(win){var n=0;while(win&&!win." + api + "&&win.parent&&win.parent!=win&&n<10){win=win.parent;n++;}return win?win." + api + "||null:null;}\n" +
                   "function getAPI(){var api=findAPI(window);if(!api&&window.opener)api=findAPI(window.opener);return api;}\n";
        }

        private void WriteManifest(Stream stream)
        {
            bool scorm12 = _type == CourseType.Type.SCORM_1_2;
            string adlcp = scorm12 ? "http://www.adlnet.org/xsd/adlcp_rootv1p2" : "http://www.adlnet.org/xsd/adlcp_v1p3";
            string version = scorm12 ? "1.2" : _type == CourseType.Type.IMS_SCORM_2004_2nd_Edition ? "CAM 1.3"
                : _type == CourseType.Type.IMS_SCORM_2004_3rd_Edition ? "2004 3rd Edition" : "2004 4th Edition";
            using (XmlWriter xml = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                xml.WriteStartElement("manifest", scorm12 ? "http://www.imsproject.org/xsd/imscp_rootv1p1p2" : "http://www.imsglobal.org/xsd/imscp_v1p1");
                xml.WriteAttributeString("identifier", "MANIFEST1");
                xml.WriteAttributeString("xmlns", "adlcp", null, adlcp);
                xml.WriteStartElement("metadata");
                xml.WriteElementString("schema", "ADL SCORM");
                xml.WriteElementString("schemaversion", version);
                xml.WriteStartElement("lom", "http://ltsc.ieee.org/xsd/LOM");
                xml.WriteStartElement("general");
                WriteLangString(xml, "title", CourseTitle);
                WriteLangString(xml, "description", Description);
                foreach (string keyword in (Keywords ?? "").Split(','))
                {
                    if (keyword.Trim() != "") WriteLangString(xml, "keyword", keyword.Trim());
                }
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteStartElement("organizations");
                xml.WriteAttributeString("default", "ORG1");
                xml.WriteStartElement("organization");
                xml.WriteAttributeString("identifier", "ORG1");
                xml.WriteElementString("title", CourseTitle);
                for (int i = 0; i < _items.Count; i++)
                {
                    xml.WriteStartElement("item");
                    xml.WriteAttributeString("identifier", "ITEM" + (i + 1));
                    xml.WriteAttributeString("identifierref", "RES1");
                    xml.WriteElementString("title", _items[i].LessonTitle);
                    if (scorm12)
                    {
                        xml.WriteElementString("masteryscore", adlcp, _items[i].MasteryScore.ToString());
                        if (!string.IsNullOrEmpty(_items[i].MaxTimeAllowed)) xml.WriteElementString("maxtimeallowed", adlcp, _items[i].MaxTimeAllowed);
                    }
                    else
                    {
                        xml.WriteStartElement("sequencing", "http://www.imsglobal.org/xsd/imsss");
                        xml.WriteStartElement("objectives", "http://www.imsglobal.org/xsd/imsss");
                        xml.WriteStartElement("primaryObjective", "http://www.imsglobal.org/xsd/imsss");
                        xml.WriteAttributeString("satisfiedByMeasure", "true");
                        xml.WriteElementString("minNormalizedMeasure", "http://www.imsglobal.org/xsd/imsss", (_items[i].MasteryScore / 100.0).ToString(System.Globalization.CultureInfo.InvariantCulture));
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteStartElement("resources");
                xml.WriteStartElement("resource");
                xml.WriteAttributeString("identifier", "RES1");
                xml.WriteAttributeString("type", "webcontent");
                xml.WriteAttributeString(scorm12 ? "scormtype" : "scormType", adlcp, "sco");
                xml.WriteAttributeString("href", _mainResource);
                foreach (KeyValuePair<string, string> resource in _resources)
                {
                    xml.WriteStartElement("file");
                    xml.WriteAttributeString("href", resource.Value);
                    xml.WriteEndElement();
                }
                xml.WriteStartElement("file");
                xml.WriteAttributeString("href", ApiWrapperName);
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
        }

        private static void WriteLangString(XmlWriter xml, string element, string value)
        {
            xml.WriteStartElement(element, "http://ltsc.ieee.org/xsd/LOM");
            xml.WriteStartElement("string", "http://ltsc.ieee.org/xsd/LOM");
            xml.WriteAttributeString("language", "en");
            xml.WriteString(value ?? "");
            xml.WriteEndElement();
            xml.WriteEndElement();
        }

        /// <summary>The AICC course files: course, assignable units, descriptors and structure.</summary>
        private void AddAiccFiles(ZipArchive zip, string name)
        {
            AddText(zip, name + ".crs", "[Course]\r\nCourse_Creator=HTML5Point\r\nCourse_ID=" + Ini(name) + "\r\nCourse_System=HTML5\r\nCourse_Title=" +
                                        Ini(CourseTitle) + "\r\nLevel=1\r\nMax_Fields_CST=2\r\nTotal_AUs=" + _items.Count +
                                        "\r\nTotal_Blocks=0\r\nVersion=2.0\r\n[Course_Behavior]\r\nMax_Normal=99\r\n[Course_Description]\r\n" + Ini(Description) + "\r\n");
            StringBuilder au = new StringBuilder("\"System_ID\",\"Type\",\"Command_Line\",\"File_Name\",\"Mastery_Score\",\"Max_Time_Allowed\",\"Web_Launch\"\r\n");
            StringBuilder des = new StringBuilder("\"System_ID\",\"Developer_ID\",\"Title\",\"Description\"\r\n");
            StringBuilder cst = new StringBuilder("\"Block\",\"Member\"\r\n\"root\"");
            for (int i = 0; i < _items.Count; i++)
            {
                string id = "A" + (i + 1);
                au.Append(Csv(id, "HTML5", "", _mainResource, _items[i].MasteryScore.ToString(), _items[i].MaxTimeAllowed, ""));
                des.Append(Csv(id, id, _items[i].LessonTitle, Description));
                cst.Append(",\"" + id + "\"");
            }
            AddText(zip, name + ".au", au.ToString());
            AddText(zip, name + ".des", des.ToString());
            AddText(zip, name + ".cst", cst + "\r\n");
        }

        private static string Ini(string value)
        {
            return (value ?? "").Replace("\r", " ").Replace("\n", " ");
        }

        private static string Csv(params string[] values)
        {
            return "\"" + string.Join("\",\"", Array.ConvertAll(values, value => Ini(value).Replace("\"", "\"\""))) + "\"\r\n";
        }
    }
}
