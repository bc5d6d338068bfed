/*
 * Base wrapper that ties one XML node of a schema to the document it came from and builds HTML
 * anchors and labels from the node's name attribute. The overloads taking another document,
 * element or attribute compare file paths ignoring case. They add the target page's file name only
 * when the viewer is on a different page. The static helpers read an attribute or the annotation
 * text of any node.
 */
using System;
using System.Xml;

namespace XSDDocumenter
{
    class XSDParsed
    {
        /// <summary>
        /// Captured once in the constructor; when the node has no name attribute, both link
        /// builders return null.
        /// </summary>
        private readonly string _name;

        public XSDParsed(XSDParsedDocument document, XmlNode node)
        {
            ParentDocument = document;
            Node = node;
            _name = NodeName;
        }
        public XSDParsedDocument ParentDocument { get; }
        public string DocumentPath => ParentDocument.FilePath;
        public XmlNode Node { get; }

        public string NodeName => GetNodeAttribute("name");

        public string GetHtmlPath(bool fullPath)
        {
            string named = null;
            if (_name != null)
            {
                // For a name 'Foo' on page 'cfg.html', full gives 'cfg.html#Foo' and local gives
                // '#Foo'.
                named = (fullPath ? ParentDocument.HtmlFileName : "") + "#" + _name;
            }
            return named;
        }

        public string GetHtmlPath(XSDParsedDocument checkDoc)
        {
            return GetHtmlPath(checkDoc.FilePath.ToLower() != DocumentPath.ToLower());
        }

        public string GetHtmlPath(XSDParsedElement checkElement)
        {
            return GetHtmlPath(checkElement.ParentDocument);
        }

        public string GetHtmlPath(XSDParsedAttribute checkElement)
        {
            return GetHtmlPath(checkElement.ParentDocument);
        }


        public string GetHtmlDisplay(bool fullPath)
        {
            string named = null;
            if (_name != null)
            {
                // The escaped brackets render as '<cfg.html>... <Foo>' when full and ' <Foo>'
                // otherwise.
                named = (fullPath ? "&lt;"  + ParentDocument.HtmlFileName + "&gt;..." : "") +
                        " &lt;" + _name + "&gt;";
            }
            return named;
        }

        public string GetHtmlDisplay(XSDParsedDocument checkDoc)
        {
            return GetHtmlDisplay(checkDoc.FilePath.ToLower() != DocumentPath.ToLower());
        }

        public string GetHtmlDisplay(XSDParsedElement checkElement)
        {
            return GetHtmlDisplay(checkElement.ParentDocument);
        }


        public string GetNodeAttribute(string attribute)
        {
            return GetNodeAttribute(Node, attribute);
        }
        public static string GetNodeAttribute(XmlNode node, string attribute)
        {
            return node.Attributes[attribute]?.Value;
        }

        public string GetNodeDocumentation()
        { 
            return GetNodeDocumentation(Node);
        }
        public static string GetNodeDocumentation(XmlNode node)
        {
            string documentation = "";
            // Looks only at a direct annotation child and its direct documentation child, both in
            // the node's own namespace; an empty string, not null, means there is none.
            XmlElement annotation = node["annotation", node.NamespaceURI];
            if (annotation != null)
            {
                annotation = annotation["documentation", node.NamespaceURI];
            }

            if (annotation != null)
            {
                documentation = annotation.InnerText;
            }
            return documentation;
        }
    }
}
