using System;
using System.Xml;
using Microsoft.VisualStudio.Tools.Office.Runtime.Security;

namespace InclussionListManip
{
    class Program
    {
        /// <summary>
        /// Reads a flag and a .vsto path from the command line; "-i" adds the add-in to the user
        /// inclusion list and "-u" removes it.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                if (args[0] == "-u")
                {
                    RemoveInclussionList(args[1].Trim());
                }
                else if (args[0] == "-i")
                {
                    AddInclussionList(args[1].Trim());
                }
                else
                {
                    Console.WriteLine(" Exception: The syntax of this command is incorrect.\n Syntax:\n    InclussionListManip.exe [-i/-u] <filename.vsto> \n    -i - Add Inclussion List \n    -u - Remove Inclussion List");
                }
            }
            catch
            {
                // Also reached when no arguments are given, since args[0] or args[1] then throws,
                // and when new Uri rejects the path in either helper, because that call sits
                // outside their own try blocks.
                Console.WriteLine(" Exception: The syntax of this command is incorrect.\n Syntax:\n    InclussionListManip.exe [-i/-u] <filename.vsto> \n    -i - Add Inclussion List \n    -u - Remove Inclussion List");
            }
        }

        static void AddInclussionList(string sVSTOFileName)
        {
            // Read before the Uri is built; a missing or unreadable file yields string.Empty
            // rather than an exception.
            string sPublicKey = GetPublicKeyFromVsto(sVSTOFileName);
            // The path must be absolute, as new Uri throws on a relative one.
            Uri vstoUrl = new Uri(sVSTOFileName);
            try
            {
                AddInSecurityEntry entry = new AddInSecurityEntry(vstoUrl, sPublicKey);
                UserInclusionList.Add(entry);
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Exception: The add-in could not be added to the inclusion list: " + ex.Message);
                // Main returns normally afterwards, so this exit code is what the calling process
                // sees.
                Environment.ExitCode = 1;
            }
        }

        static string GetPublicKeyFromVsto(string sVSTOFileName)
        {
            string sPublicKey = string.Empty;
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(sVSTOFileName);
                // Stops the reader from fetching external resources such as DTDs referenced by the
                // manifest.
                xmlReader.XmlResolver = null;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "RSAKeyValue")
                    {
                        // Takes the first RSAKeyValue element with its own tags, as a string, and
                        // stops reading.
                        sPublicKey = xmlReader.ReadOuterXml();
                        break;
                    }
                }
                xmlReader.Close();
            }
            catch
            {
            }
            return sPublicKey;
        }

        static void RemoveInclussionList(string sVSTOFileName)
        {
            Uri vstoUrl = new Uri(sVSTOFileName);
            try
            {
                UserInclusionList.Remove(vstoUrl);
            }
            catch (Exception ex)
            {
                Console.WriteLine(" Exception: The add-in could not be removed from the inclusion list: " + ex.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
