using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ZendaVik.Html5Creator
{
    /// <summary>
    /// An HTML element: its attributes, its text and its child elements. The tag is the class
    /// name in lower case.
    /// </summary>
    public abstract class Element
    {
        /// <summary>
        /// These tags are written with no text, no children and no end tag, and Read stops right
        /// after their '&gt;'. Both methods must use this list.
        /// </summary>
        private static readonly string[] VoidTags = { "img", "meta", "input" };
        /// <summary>
        /// A null value stays as a key, but Write leaves it out, so setting a property to null
        /// removes the attribute. Get gives null both for that and for an attribute never set.
        /// </summary>
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        /// <summary>Child elements, written after the text.</summary>
        public List<Element> Nodes { get; set; } = new List<Element>();

        /// <summary>Text content.</summary>
        public string Value { get; set; }

        public string Id { get { return Get("id"); } set { Set("id", value); } }
        public string Class { get { return Get("class"); } set { Set("class", value); } }
        public string Style { get { return Get("style"); } set { Set("style", value); } }
        public string Title { get { return Get("title"); } set { Set("title", value); } }
        public string Src { get { return Get("src"); } set { Set("src", value); } }
        public string Type { get { return Get("type"); } set { Set("type", value); } }
        public string Alt { get { return Get("alt"); } set { Set("alt", value); } }
        public string Name { get { return Get("name"); } set { Set("name", value); } }
        public string Content { get { return Get("content"); } set { Set("content", value); } }
        public string Httpequiv { get { return Get("http-equiv"); } set { Set("http-equiv", value); } }
        public string Onclick { get { return Get("onclick"); } set { Set("onclick", value); } }
        public string Onmouseover { get { return Get("onmouseover"); } set { Set("onmouseover", value); } }
        public string Onmouseout { get { return Get("onmouseout"); } set { Set("onmouseout", value); } }
        public string Onkeydown { get { return Get("onkeydown"); } set { Set("onkeydown", value); } }
        public string Onkeypress { get { return Get("onkeypress"); } set { Set("onkeypress", value); } }
        public string Onunload { get { return Get("onunload"); } set { Set("onunload", value); } }
        public string Maxlength { get { return Get("maxlength"); } set { Set("maxlength", value); } }
        public string Width { get { return Get("width"); } set { Set("width", value); } }
        public string Height { get { return Get("height"); } set { Set("height", value); } }

        /// <summary>
        /// Read also uses the tag to find the class again, by a case-insensitive name lookup in
        /// this namespace. Each tag therefore needs a class of that name here.
        /// </summary>
        private string Tag { get { return GetType().Name.ToLowerInvariant(); } }

        /// <summary>
        /// Their text is written unencoded and read back up to the first end tag, so it must not
        /// contain its own end tag.
        /// </summary>
        private bool RawText { get { return Tag == "script" || Tag == "style"; } }

        private string Get(string name)
        {
            string value;
            return _attributes.TryGetValue(name, out value) ? value : null;
        }

        private void Set(string name, string value)
        {
            _attributes[name] = value;
        }

        /// <summary>
        /// Finds the first descendant with the given id, or null.
        /// </summary>
        public Element GetNodeById(string id)
        {
            foreach (Element node in Nodes)
            {
                // Each child is checked before its descendants. The element itself is never
                // compared. A null id matches the first descendant that has no id.
                Element found = node.Id == id ? node : node.GetNodeById(id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Writes the element: text and attribute values escaped, script and style text as it is.
        /// </summary>
        protected void Write(StringBuilder html)
        {
            html.Append('<').Append(Tag);
            foreach (KeyValuePair<string, string> attribute in _attributes)
            {
                if (attribute.Value == null) continue;
                // HtmlEncode turns '"' into &quot;, which lets Read take the value up to the next
                // '"'.
                html.Append(' ').Append(attribute.Key).Append("=\"").Append(WebUtility.HtmlEncode(attribute.Value)).Append('"');
            }
            html.Append('>');
            if (Array.IndexOf(VoidTags, Tag) >= 0) return;
            html.Append(RawText ? Value : WebUtility.HtmlEncode(Value));
            foreach (Element node in Nodes)
            {
                node.Write(html);
            }
            html.Append("</").Append(Tag).Append('>');
        }

        /// <summary>
        /// Reads an element written by Write, starting at its '&lt;', into the typed tree.
        /// </summary>
        protected static Element Read(string html, ref int position)
        {
            // This relies on Write's exact form: no space inside the tag name, one space before
            // each attribute, and values in double quotes.
            int end = position + 1;
            while (html[end] != ' ' && html[end] != '>') end++;
            string tag = html.Substring(position + 1, end - position - 1);
            // Throws for a tag that has no class here. The class needs a parameterless
            // constructor.
            Element element = (Element)Activator.CreateInstance(System.Type.GetType(typeof(Element).Namespace + "." + tag, true, true));
            // Drops the children the constructor added, such as Html's Head and Body, so the
            // children read here are not appended after them.
            element.Nodes = new List<Element>();
            position = end;
            while (html[position] == ' ')
            {
                int equals = html.IndexOf('=', position);
                // The value starts two characters past '=', after the opening quote.
                int close = html.IndexOf('"', equals + 2);
                element.Set(html.Substring(position + 1, equals - position - 1), WebUtility.HtmlDecode(html.Substring(equals + 2, close - equals - 2)));
                position = close + 1;
            }
            position++;
            if (Array.IndexOf(VoidTags, tag) >= 0) return element;
            string endTag = "</" + tag + ">";
            if (element.RawText)
            {
                int close = html.IndexOf(endTag, position, StringComparison.Ordinal);
                element.Value = html.Substring(position, close - position);
                position = close + endTag.Length;
                return element;
            }
            StringBuilder text = new StringBuilder();
            // Text pieces between children are joined into one Value. When written again, all of
            // that text comes before the children.
            while (string.CompareOrdinal(html, position, endTag, 0, endTag.Length) != 0)
            {
                if (html[position] == '<')
                {
                    element.Nodes.Add(Read(html, ref position));
                }
                else
                {
                    int next = html.IndexOf('<', position);
                    text.Append(html, position, next - position);
                    position = next;
                }
            }
            position += endTag.Length;
            // No text reads as null, because Write gives the same output for a null and an empty
            // Value.
            element.Value = text.Length > 0 ? WebUtility.HtmlDecode(text.ToString()) : null;
            return element;
        }
    }

    /// <summary>
    /// The page: a head and a body, saved and opened as UTF-8 without a doctype.
    /// </summary>
    public class Html : Element
    {
        /// <summary>
        /// Head must stay at index 0 and Body at 1, because the Head and Body properties cast by
        /// position.
        /// </summary>
        public Html()
        {
            Nodes.Add(new Head());
            Nodes.Add(new Body());
        }

        public Head Head { get { return (Head)Nodes[0]; } }

        public Body Body { get { return (Body)Nodes[1]; } }

        /// <summary>
        /// Writes the page to the file.
        /// </summary>
        public void Save(string path)
        {
            StringBuilder html = new StringBuilder();
            Write(html);
            // UTF-8 without a byte order mark.
            File.WriteAllText(path, html.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// Reads a page written by Save, replacing this page's head and body.
        /// </summary>
        public void Open(string path)
        {
            string html = File.ReadAllText(path, Encoding.UTF8);
            // Anything before the first "<html", such as a doctype added later, is skipped.
            int position = html.IndexOf("<html", StringComparison.Ordinal);
            // Only the children are kept. Attributes on the html element that was read are not
            // copied to this page.
            Nodes = Read(html, ref position).Nodes;
        }
    }

    public class Head : Element { }
    public class Body : Element { }
    public class Title : Element { }
    public class Meta : Element { }
    public class Script : Element { }
    public class Style : Element { }
    public class Div : Element { }
    public class Span : Element { }
    public class Img : Element { }
    public class Input : Element { }
    public class Button : Element { }
    public class B : Element { }
    public class P : Element { }
    public class Pre : Element { }
    public class Video : Element { }
    public class Audio : Element { }
}
