/*
 * Adds to the element model a section writer for a complex type: a heading whose id is the link
 * anchor (only when named), its documentation in italics when present, then its attributes,
 * children and referrers.
 */
using System.Xml;

namespace XSDDocumenter
{
    class XSDParsedComplexType : XSDParsedElement
    {
        public XSDParsedComplexType(XSDParsedDocument document, XSDParsedElement parent, XmlNode node, bool isRoot) : 
            base(document, parent, node, isRoot)
        {
 
        }

        public void OutputHtmlComplexType(HtmlStreamWriter swOut)
        {
            string name = NodeName;
            string annotation = Annotation;
            if (name != null)
            {
                swOut.WriteLine("<h3 id=\"{0}\">{0}</h3>", name);
            }
            if (annotation != null && annotation.Length > 0)
            {
                swOut.WriteLine("<p><i>{0}</i></p>", Annotation);
            }
            OutputHtmlAttributes(swOut);
            OutputHtmlChildren(swOut);
            OutputHtmlReferencedBy(swOut);
        }
    }
}
