using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;

namespace XSDDocumenter
{
    /// <summary>
    /// Wraps an xs:element node. Holds its nested elements and attributes, the ref and type it
    /// points at once resolved, and the elements that refer to it, for link and path output.
    /// </summary>
    class XSDParsedElement : XSDParsed // A parsed XML Node of an XSD file that had a name attribute
    {
        readonly XSDParsedElement _parent;          // The parsed parent element
        List<XSDParsedElement> _children;           // The parsed child elements
        private protected List<XSDParsedAttribute> _attributes;      // The parsed attributes
        List<XSDParsedElement> _referencedBy;       // The elements that reference this element
        string _refTarget;                          // The element reference pointer
        readonly string _type;                      // The element type pointer
        XSDParsedElement _refResolved;              // The element reference resolved against the other parsed xml
        XSDParsed _typeResolved;                    // The element type resolved against the other parsed xml
        readonly bool _isRoot;
        bool _inDiagram;                            // Its children are being drawn further up the diagram
        bool _inReferenceName;                      // Its referrers are being walked for a path name

        // Construct an instance of a parsed XML element with the XML node that creates the element
        public XSDParsedElement (
            XSDParsedDocument document, // Containing document
            XSDParsedElement parent,    // Containing element
            XmlNode node,               // The XML node
            bool isRoot) : base(document, node) // Is the element in the root of the xml document
        {
            // Record inputs
            _parent = parent;
            _isRoot = isRoot;

            // Initialise accumulating parameters
            _children = new List<XSDParsedElement>();
            // Name comes from the node's name attribute, while _refTarget and _type come from ref
            // and type. An element normally carries either Name or _refTarget, and row output
            // warns when both or neither are present.
            Name = NodeName;
            _refTarget = GetNodeAttribute("ref");
            _type = GetNodeAttribute("type");
            _referencedBy = new List<XSDParsedElement>();
            _attributes = new List<XSDParsedAttribute>();
        }

        public string Name { get; }                         // Get the name of this element
        public string Annotation => GetNodeDocumentation(); // Get the annotations of this element
        /// <summary>
        /// This decides which branch ResolveElementReferences takes.
        /// </summary>
        public bool HasChildren => _children.Count != 0;    // Test if this element has any child elements
        public IReadOnlyCollection<XSDParsedElement> ReferencedBy => _referencedBy; // Get a read-only reference to the _referencedBy list

        public void AddChild (XSDParsedElement child) // Add a child to this element
        {
            _children.Add(child);
        }

        public void AddAttribute (XSDParsedAttribute attribute) // Add an attribute to this element
        {
            _attributes.Add(attribute);
        }

        /// <summary>
        /// Elements with children resolve only their children and never their own ref or type.
        /// Childless elements resolve ref, type or both. The child loop stops at the first failure,
        /// so the remaining children stay unresolved. Attributes are handled the same way.
        /// </summary>
        public bool ResolveElementReferences () // Resolves File->Element->(Child|Ref|Type)->Element.
                                                // Returns true if all references are resolved successfully.
        {
            bool success = true;

            // If this element has children then recursively resolve their references
            if (HasChildren)
            {
                foreach (XSDParsedElement child in _children)
                {
                    if (!child.ResolveElementReferences())
                    {
                        Console.WriteLine($"Failed resolve of child '{child._refTarget}' in '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                        success = false;
                        break;
                    }
                }
            }
            else // If there are no children, then the element must define either a reference, type or both.
            {
                // Resolve this element if its defined as a reference
                if (_refTarget != null)
                {
                    // The parent element is passed as the lookup scope, so resolution can depend
                    // on where this element is nested.
                    _refResolved = ParentDocument.LinkGetElementReference(_refTarget, _parent, true);
                    if (_refResolved == null)
                    {
                        Console.WriteLine($"Failed resolve of target element '{_refTarget}' in '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                        success = false;
                    }
                }

                // Resolve this element if its defined as a type
                if (_type != null)
                {
                    // A top-level element has no parent, so it is itself recorded as the referrer.
                    _typeResolved = ParentDocument.LinkGetTypeReference(_type, _parent ?? this, true);
                    if (_typeResolved == null)
                    {
                        Console.WriteLine($"Failed resolve of target type '{_type}' in element '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                        success = false;
                    }
                }
            }

            // Recursively resolve the references in each of the attributes
            foreach (XSDParsedAttribute attribute in _attributes)
            {
                if (!attribute.ResolveElementReferences())
                {
                    Console.WriteLine($"Failed resolve of attribute '{attribute.Name}' in element '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                    success = false;
                    break;
                }
            }

            // Return whether the resolving of this element's references was successful or otherwise
            return success;
        }

        public void AddReferencedBy (XSDParsedElement referencedBy) // Add a reference to this element from another
        {
            // Record inputs
            _referencedBy.Add(referencedBy);
        }

        /// <summary>
        /// Collapses to a leading "..." when more than one element refers here, since no single
        /// path exists. Example: "b" referenced only by root "a" gives "a/b"; "b" referenced by two
        /// elements gives ".../b".
        /// </summary>
        public string GetFullReferenceName (string name) // Get the full reference name of this element (trailing references without indexes)
        {
            // A referrer met again on the way up is a recursive structure, which has no single
            // path either.
            if (_referencedBy.Count > 1 || _inReferenceName)
            {
                // A null or whitespace name gives the bare "..." with no trailing slash.
                name = "..." + (string.IsNullOrWhiteSpace(name) ? "" : "/" + name);
            }
            else if (_referencedBy.Count == 1)
            {
                _inReferenceName = true;
                name = GetFullReferenceName(name, 0);
                _inReferenceName = false;
            }

            return name;
        }

        /// <summary>
        /// Builds the path through one chosen referrer, then continues up through that referrer's
        /// own referrers. Example: b.GetFullReferenceName("b", 0) with sole referrer root "a" calls
        /// a.GetFullReferenceName("a/b"), and "a" has no referrers, so it returns "a/b". An index
        /// past the end gives "???" followed by the suffix.
        /// </summary>
        public string GetFullReferenceName (string name, int refIndex) // Get the full reference name of this element (no trailing references)
        {
            string suffix = string.IsNullOrWhiteSpace(name) ? "" : "/" + name;

            if (refIndex >= _referencedBy.Count)
            {
                name = "???" + suffix;
            }
            else
            {
                name = _referencedBy[refIndex].GetFullReferenceName(_referencedBy[refIndex].Name + suffix);
            }

            return name;
        }

        // Output the diagram html
        public void OutputHtmlDiagram (HtmlStreamWriter swOut, XSDParsedDocument withinDoc = null, bool collapsed = false) // Output the element diagram html
        {
            // Only children belonging to withinDoc are drawn, so each page's tree stops at its own
            // document boundary. An element whose children are already being drawn above it is
            // drawn again without them, so a recursive structure ends there.
            XSDParsedElement drawn = Name != null ? this : _refResolved;
            var children = drawn._inDiagram ? new List<XSDParsedElement>() : FindHtmlDiagramChildren(withinDoc);
            // A sole child gets the "sole" class and forces its branch open, so single chains are
            // never hidden behind an extra click.
            bool sole = children.Count == 1;

            string htmlName = "";

            if (Name != null)
            {
                if (children.Count > 0)
                {
                    htmlName = $"<a href=\"#{Name}\">{Name}</a>";
                }
                else
                {
                    htmlName = Name;
                }
            }
            else if (_refTarget != null)
            {

                if (_refResolved.ParentDocument != withinDoc)
                {
                    // Square brackets mark a reference whose target lives outside the document
                    // being diagrammed. The link goes to that other file's "#Diagram" anchor when
                    // the target is in a different document from this element. Otherwise it goes
                    // to the local anchor written by OutputHtmlElement.
                    htmlName = $"<a href=\"{(ParentDocument != _refResolved.ParentDocument ? _refResolved.ParentDocument.HtmlFileName + "#Diagram" : "#" + _refTarget)}\">[{_refTarget}]</a>";
                }
                else
                {
                    htmlName = $"<a href=\"{(ParentDocument != _refResolved.ParentDocument ? _refResolved.ParentDocument.HtmlFileName + "#Diagram" : "#" + _refTarget)}\">{_refTarget}</a>";
                }
            }

            // A sole child is always shown expanded, even inside a collapsed branch. The top-level
            // call passes collapsed false, and nested calls pass true.
            swOut.WriteLine($"<span{(children.Count > 0 ? $" class=\"{((!collapsed || sole) ? "shrinkable" : "expandable")}\"" : "")}>{htmlName}</span>");
            if (children.Count > 0)
            {
                swOut.WriteLine($"<ul class=\"{((!collapsed || sole) ? "active" : "nested")}\">");
                drawn._inDiagram = true;
                foreach (var child in children)
                {
                    swOut.WriteLine($"<li{(sole ? " class=\"sole\"" : "")}>");
                    child.OutputHtmlDiagram(swOut, withinDoc, true);
                    swOut.WriteLine("</li>");
                }
                drawn._inDiagram = false;
                swOut.WriteLine("</ul>");
            }
        }

        // Output the element html
        public void OutputHtmlElement (HtmlStreamWriter swOut) // Output the element html
        {
            if (Name != null)
            {
                string htmlTag = (_isRoot ? "h2" : "h3");
                var htmlNote = Annotation;

                // The id is the anchor that "#Name" links in the diagram and tables point to. Root
                // elements get h2, nested ones h3.
                swOut.WriteLine($"        <{htmlTag} id=\"{Name}\">&lt;{GetFullReferenceName(Name)}&gt;</{htmlTag}>");
                if (htmlNote != null && htmlNote.Length > 0)
                {
                    swOut.WriteLine($"<p><i>{Annotation}</i></p>");
                }

                OutputHtmlAttributes(swOut);
                OutputHtmlChildren(swOut);
                OutputHtmlReferencedBy(swOut);
            }
        }

        // Calculates whether each column is required and outputs the html header on those columns
        void OutputHtmlChildrenHeader (HtmlStreamWriter swOut, out bool doType, out bool doMand, out bool doMax, out bool doAnno, List<XSDParsedElement> children = null)
        {
            // Initialise boolean outputs in case we early exit
            doType = false;
            doMand = false;
            doMax = false;
            doAnno = false;

            // If no list passed convert 'this' into a list
            if (children == null)
            {
                // With no list, this element alone is used. That covers the single-row table
                // written for a childless element that only has a type.
                children = new List<XSDParsedElement>() { this };
            }

            // Output table header
            swOut.WriteLine("<tr>");
            swOut.WriteLine("<th>Child</th>");

            // Do this column only if at least one child has html text
            if (children.Any(x => x.HtmlTextType.Length != 0))
            {
                swOut.WriteLine("<th>Type</th>");
                doType = true;
            }
            
            // Do this column only if at least one child has html text
            if (children.Any(x => x.HtmlTextMandatory.Length != 0))
            {
                swOut.WriteLine("<th>Mandatory</th>");
                doMand = true;
            }

            // Do this column only if at least one child has html text
            if (children.Any(x => x.HtmlTextMax.Length != 0))
            {
                swOut.WriteLine("<th>Max Multiples</th>");
                doMax = true;
            }

            // Do this column only if at least one child has html text
            if (children.Any(x => x.HtmlTextAnnotation.Length != 0))
            {
                swOut.WriteLine("<th>Description</th>");
                doAnno = true;
            }

            // Finish the header
            swOut.WriteLine("</tr>");
        }

        // Output the table of child element
        public void OutputHtmlChildren (HtmlStreamWriter swOut) // Output the html of the children
        {
            if (_children.Count > 0)
            {
                // Output the start of the table
                swOut.WriteLine("      <table>");
                // The same flags must go to every row, or the rows would have different cell
                // counts from the header.
                OutputHtmlChildrenHeader (swOut, out bool doType, out bool doMand, out bool doMax, out bool doAnno, _children);

                // Iterate through children and output each row of the table
                foreach (XSDParsedElement child in _children)
                {
                    child.OutputHtmlElementChild (swOut, doType, doMand, doMax, doAnno);
                }

                // Finish the table
                swOut.WriteLine("      </table>");
            }
            else if (_type != null)
            {
                // Output the start of the table
                swOut.WriteLine("      <table>");
                OutputHtmlChildrenHeader (swOut, out bool doType, out bool doMand, out bool doMax, out bool doAnno);
                // The element itself becomes the single row, showing its type link alongside its
                // own occurrence and annotation.
                OutputHtmlElementChild (swOut, doType, doMand, doMax, doAnno);

                // Finish the table
                swOut.WriteLine("      </table>");
            }
        }

        // Outputs the attribute table (delegating to the attribute class method)
        public void OutputHtmlAttributes (HtmlStreamWriter swOut) // Output the html of the attributes
        {
            XSDParsedAttribute.OutputHtmlAttributes(swOut, _attributes);
        }

        // Output the references to this element from other places
        public void OutputHtmlReferencedBy (HtmlStreamWriter swOut)
        {
            // Only output if there is anything to output
            if (_referencedBy.Count > 0)
            {
                swOut.WriteLine("        <p>");
                swOut.WriteLine("          Referenced by:<br/>");

                // Iterate through and output a row for each reference
                for (int refIndex = 0; refIndex < _referencedBy.Count; refIndex++)
                {
                    XSDParsedElement reference = _referencedBy[refIndex];
                    // Passing a null name makes each link text the path of the referring element
                    // itself, not a path ending in this element.
                    swOut.WriteLine($"          &nbsp;<a href=\"{reference.GetHtmlPath(this)}\">{GetFullReferenceName(null, refIndex)}</a><br/>");
                }
                swOut.WriteLine("        </p>");
            }
        }

        /// <summary>
        /// A named element lists its own children. A reference element lists the children of the
        /// element it resolved to, so the tree shows the target's content in place.
        /// </summary>
        List<XSDParsedElement> FindHtmlDiagramChildren (XSDParsedDocument withinDoc = null)
        {
            List<XSDParsedElement> children = null;
            List<XSDParsedElement> doChildren = null;

            if (Name != null)
            {
                children = _children;
            }
            else if (_refTarget != null)
            {
                children = _refResolved._children;
            }

            if (withinDoc == null)
            {
                // With no document filter, the element's own list is returned rather than a copy,
                // so callers must not modify it.
                doChildren = children;
            }
            else
            {
                doChildren = new List<XSDParsedElement>();

                foreach (var child in children)
                {
                    if (child.ParentDocument == withinDoc)
                    {
                        doChildren.Add(child);
                    }
                }
            }

            return doChildren;
        }

        // Get the text to be applied to the html table element of the name of an unresolved child
        string HtmlTextName => (_refTarget != null && _refResolved != null ? $"<a href=\"{_refResolved.GetHtmlPath(this)}\">{_refTarget}</a>" : Name);

        // Get the text to be applied to the html table element of the type of an unresolved child
        string HtmlTextType => (_type != null && _typeResolved != null ? $"<a href=\"{_typeResolved.GetHtmlPath(this)}\">{_type}</a>" : "");

        // Get the text to be applied to the html table element of the mandatory element of an unresolved child
        string HtmlTextMandatory => (GetNodeAttribute("minOccurs") == "0" ? "" : "Yes");

        // Get the text to be applied to the html table element of the maximum occurances of an unresolved child
        string HtmlTextMax => (GetNodeAttribute("maxOccurs") ?? "");

        // Get the text to be applied to the html table element of the annotation of an unresolved child
        string HtmlTextAnnotation => (Annotation ?? "");

        // Output this instance as a html table row (child element is considered to start a new table)
        void OutputHtmlElementChild (HtmlStreamWriter swOut, bool doType = true, bool doMand = true, bool doMax = true, bool doAnno = true)
        {
            if (Name != null || _refTarget != null)
            {
                if (Name != null && _refTarget != null)
                {
                    Console.WriteLine($"Warning: Both Name '{Name}' and Reference '{_refTarget}' are present");
                }

                swOut.WriteLine("        <tr>");
                swOut.WriteLine($"          <td>{HtmlTextName}</td>");
                if (doType)
                {
                    swOut.WriteLine($"          <td>{HtmlTextType}</td>");
                }
                if (doMand)
                {
                    swOut.WriteLine($"          <td>{HtmlTextMandatory}</td>");
                }
                if (doMax)
                {
                    swOut.WriteLine($"          <td>{HtmlTextMax}</td>");
                }
                if (doAnno)
                {
                    // A null annotation is written as an empty cell by the string interpolation.
                    swOut.WriteLine($"          <td>{Annotation}</td>");
                }
                swOut.WriteLine("        </tr>");
            }
            else
            {
                Console.WriteLine($"Warning: Neither Name nor Reference are present in '{Node.InnerText}'");
            }
        }
    }
}

namespace XSDDocumenter
{
    /// <summary>
    /// IncludeResolved is set by the containing document once it has located the schema named by
    /// SchemaLocation.
    /// </summary>
    class XSDParsedInclude : XSDParsed // A parsed XML Node of an XSD file that had an include schema location
    {
        public XSDParsedInclude(XSDParsedDocument parent, XmlNode include) : base(parent, include) // Construct an instance of a parsed XML include with the XML node that describes the include
        {
        }

        public string SchemaLocation => GetNodeAttribute("schemaLocation"); // Get the included schema location
        public XSDParsedDocument IncludeResolved { get; set; }                              // Get the path to the included schema resolved by the parent file
    }

    class XSDParsedSchema : XSDParsed // A parsed XML Node of an XSD file that had a schema version, namespace etc
    {
        public XSDParsedSchema (XSDParsedDocument document, XmlNode node) : base(document, node) // Construct an instance of a parsed XML schema with the XML node that describes the include
        {
        }
    }

    /// <summary>
    /// Mirrors the element class for xs:attribute nodes. A ref resolves to another attribute, and a
    /// type resolves to any parsed type.
    /// </summary>
    class XSDParsedAttribute : XSDParsed // A parsed XML Node of an XSD file that had a attribute element
    {
        readonly XSDParsedElement _parent;          // The parsed parent element
        List<XSDParsedElement> _referencedBy;       // The elements that reference this element
        string _refTarget;                          // The element reference pointer
        readonly string _type;                      // The element type pointer
        XSDParsedAttribute _refResolved;            // The element reference resolved against the other parsed xml
        XSDParsed _typeResolved;                    // The element type resolved against the other parsed xml

        // Construct an instance of a parsed XML attribute with the XML node that creates the attribute
        public XSDParsedAttribute (
            XSDParsedDocument document, // Containing document
            XSDParsedElement parent,    // Containing element
            XmlNode node) : base(document, node) // The XML node
        {
            // Record inputs
            _parent = parent;

            // Initialise accumulating parameters
            Name = NodeName;
            _refTarget = GetNodeAttribute("ref");
            _type = GetNodeAttribute("type");
            _referencedBy = new List<XSDParsedElement>();
        }

        public string Name { get; }                        // Get the name of this element
        public string Annotation => GetNodeDocumentation(); // Get the annotations of this element
        public IReadOnlyCollection<XSDParsedElement> ReferencedBy => _referencedBy; // Get a read-only reference to the _referencedBy list

        /// <summary>
        /// Both ref and type are attempted even if the first fails, so every failure is logged.
        /// </summary>
        public bool ResolveElementReferences () // Resolves File->Element->(Child|Ref|Type)->Element.
        {
            bool success = true;

            // Resolve the element if its defined as a reference
            if (_refTarget != null)
            {
                _refResolved = ParentDocument.LinkGetAttributeReference(_refTarget, _parent, true);
                if (_refResolved == null)
                {
                    Console.WriteLine($"Failed resolve of target element '{_refTarget}' in '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                    success = false;
                }
            }

            // Resolve the element if its defined as a type
            if (_type != null)
            {
                _typeResolved = ParentDocument.LinkGetTypeReference(_type, _parent, true);
                if (_typeResolved == null)
                {
                    Console.WriteLine($"Failed resolve of target type '{_type}' in element '{this.Name}' of file '{this.ParentDocument.FilePath}'");
                    success = false;
                }
            }

            return success;
        }

        public void AddReferencedBy (XSDParsedElement referencedBy) // Add a reference to this element from another
        {
            // Record inputs
            _referencedBy.Add(referencedBy);
        }

        public string GetFullReferenceName (string name) // Get the full reference name of this element (trailing references without indexes)
        {
            if (_referencedBy.Count > 1)
            {
                name = "..." + (string.IsNullOrWhiteSpace(name) ? "" : "/" + name);
            }
            else if (_referencedBy.Count == 1)
            {
                name = GetFullReferenceName(name, 0);
            }

            return name;
        }

        public string GetFullReferenceName (string name, int refIndex) // Get the full reference name of this element (no trailing references)
        {
            string suffix = string.IsNullOrWhiteSpace(name) ? "" : "/" + name;

            if (refIndex >= _referencedBy.Count)
            {
                name = "???" + suffix;
            }
            else
            {
                name = _referencedBy[refIndex].GetFullReferenceName(_referencedBy[refIndex].Name + suffix);
            }

            return name;
        }

        public void OutputHtmlAttribute (HtmlStreamWriter swOut, bool doType, bool doMand, bool doAnno) // Output the attribute html
        {
            if (Name != null || _refTarget != null)
            {
                if (Name != null && _refTarget != null)
                {
                    Console.WriteLine($"Warning: Both Name '{Name}' and Reference '{_refTarget}' are present");
                }

                swOut.WriteLine("        <tr>");
                swOut.WriteLine($"          <td>{HtmlTextName}</td>");
                if (doType)
                {
                    swOut.WriteLine($"          <td>{HtmlTextType}</td>");
                }
                if (doMand)
                {
                    swOut.WriteLine($"          <td>{HtmlTextMandatory}</td>");
                }
                if (doAnno)
                {
                    swOut.WriteLine($"          <td>{Annotation}</td>");
                }
                swOut.WriteLine("        </tr>");
            }
            else
            {
                Console.WriteLine($"Warning: Neither Name nor Reference are present in '{Node.InnerText}'");
            }
        }

        // Calculates whether each column is required and outputs the html header on those columns
        static void OutputHtmlAttributesHeader (HtmlStreamWriter swOut, out bool doType, out bool doMand, out bool doAnno, List<XSDParsedAttribute> attributes = null)
        {
            // Initialise boolean outputs in case we early exit
            doType = false;
            doMand = false;
            doAnno = false;

            // If no list passed use an empty list
            if (attributes == null)
            {
                // With no list, every optional column stays off, so only the Attribute name column
                // is written.
                attributes = new List<XSDParsedAttribute>();
            }

            // Output table header
            swOut.WriteLine("<tr>");
            swOut.WriteLine("<th>Attribute</th>");

            // Do this column only if at least one attribute has html text
            if (attributes.Any(x => x.HtmlTextType.Length != 0))
            {
                swOut.WriteLine("<th>Type</th>");
                doType = true;
            }
            
            // Do this column only if at least one attribute has html text
            if (attributes.Any(x => x.HtmlTextMandatory.Length != 0))
            {
                swOut.WriteLine("<th>Mandatory</th>");
                doMand = true;
            }

            // Do this column only if at least one attribute has html text
            if (attributes.Any(x => x.HtmlTextAnnotation.Length != 0))
            {
                swOut.WriteLine("<th>Description</th>");
                doAnno = true;
            }

            // Finish the header
            swOut.WriteLine("</tr>");
        }

        // Output the table of attributes
        public static void OutputHtmlAttributes (HtmlStreamWriter swOut, List<XSDParsedAttribute> attributes) // Output the html of the attributes
        {
            if ( attributes.Count > 0)
            {
                // Output the start of the table
                swOut.WriteLine("      <table>");
                OutputHtmlAttributesHeader (swOut, out bool doType, out bool doMand, out bool doAnno, attributes);

                // Iterate through attributes and output each row of the table
                foreach (XSDParsedAttribute child in attributes)
                {
                    child.OutputHtmlAttribute (swOut, doType, doMand, doAnno);
                }

                // Finish the table
                swOut.WriteLine("      </table>");
            }
        }

        // Output the references to this element from other places
        public void OutputHtmlReferencedBy (HtmlStreamWriter swOut)
        {
            // Only output if there is anything to output
            if (_referencedBy.Count > 0)
            {
                swOut.WriteLine("        <p>");
                swOut.WriteLine("          Referenced by:<br/>");

                // Iterate through and output a row for each reference
                for (int refIndex = 0; refIndex < _referencedBy.Count; refIndex++)
                {
                    XSDParsedElement reference = _referencedBy[refIndex];
                    swOut.WriteLine($"          &nbsp;<a href=\"{reference.GetHtmlPath(this)}\">{GetFullReferenceName(null, refIndex)}</a><br/>");
                }
                swOut.WriteLine("        </p>");
            }
        }

        // Get the text to be applied to the html table element of the name of an unresolved child
        string HtmlTextName => (_refTarget != null && _refResolved != null ? $"<a href=\"{_refResolved.GetHtmlPath(this)}\">{_refTarget}</a>" : Name);

        // Get the text to be applied to the html table element of the type of an unresolved child
        string HtmlTextType => (_type != null && _typeResolved != null ? $"<a href=\"{_typeResolved.GetHtmlPath(this)}\">{_type}</a>" : "");

        // Get the text to be applied to the html table element of the isOptional of an unresolved child
        string HtmlTextMandatory => (GetNodeAttribute("use") != "required" ? "" : "Yes");

        // Get the text to be applied to the html table element of the annotation of an unresolved child
        string HtmlTextAnnotation => (Annotation ?? "");
    }

    /// <summary>
    /// Holds a simple type's restriction facets, enumerations or union members. The whole node
    /// subtree is gathered when the object is constructed.
    /// </summary>
    class XSDParsedType : XSDParsed // A parsed XML Node of an XSD file that had a generic type
    {
        string _type;
        string _minLength;
        string _maxLength;
        string _fixedLength;
        string _pattern;
        List<Tuple<string, string>> _enum;
        List<string> _union;
        List<XSDParsedElement> _typeOf;

        readonly string TYPE_ALPHA = "Alphanumeric";
        readonly string TYPE_NUM = "Numeric";
        readonly string TYPE_HEX = "Hexadecimal";

        public XSDParsedType(XSDParsedDocument parent, XmlNode type) : base(parent, type) // Construct an instance of a parsed XML type with the XML node that describes the type
        {
            _enum = new List<Tuple<string, string>>();
            _union = new List<string>();
            _typeOf = new List<XSDParsedElement>();
            // Parsing at construction means every facet is known before any output is written.
            ParseTraverseChildren(Node);
        }

        public void AddTypeof(XSDParsedElement typeOf)
        {
            _typeOf.Add(typeOf);
        }

        public void OutputHtmlType(HtmlStreamWriter swOut)
        {
            if (NodeName != null)
            {
                swOut.WriteLine($"      <h4 id=\"{NodeName}\">{NodeName}</h4>");

                // Commence a table
                swOut.WriteLine("      <table>");

                // A union takes precedence over enumerations, and enumerations over restriction
                // facets. Only one of the three tables is written.
                if (_union.Count > 0)
                {
                    swOut.WriteLine($"        <tr><th>Union of:</th></tr>");
                    foreach (string unionType in _union)
                    {
                        // Union members are linked as anchors inside this same document's page.
                        swOut.WriteLine($"        <tr><td><a href=\"{ParentDocument.HtmlFileName}#{unionType}\">{unionType}</a></td></tr>");
                    }
                }
                else if (_enum.Count > 0)
                {
                    // Print the table headers
                    swOut.WriteLine($"        <tr><th>Valid Values</th>{(_enum.Any(x => x.Item2.Length > 0) ? "<th>Description</th>" : "")}</tr>");

                    // Output each row in the table
                    foreach (var enumerator in _enum)
                    {
                        swOut.WriteLine($"        <tr><td>{enumerator.Item1}</td>{(enumerator.Item2.Length > 0 ? "<td>" + enumerator.Item2 + "</td>" : "")}</tr>");
                    }
                }
                else
                {
                    // The unit word feeds all three length headers, for example "Max Bytes" for
                    // hexBinary and "Max length" for strings.
                    string units = "length";
                    if (_type == TYPE_HEX)
                    {
                        units = "Bytes";
                    }
                    else if (_type == TYPE_NUM)
                    {
                        units = "Value";
                    }

                    // Print the table headers
                    swOut.WriteLine($"        <tr>{(_type == null ? "" : "<th>Type</th>")}{(_minLength == null ? "" : $"<th>Min {units}</th>")}{(_fixedLength == null ? "" : $"<th>Fixed {units}</th>")}{(_maxLength == null ? "" : $"<th>Max {units}</th>")}{(_pattern == null ? "" : "<th>Regex pattern</th>")}</tr>");

                    // Output the body of the table
                    swOut.WriteLine($"        <tr>{(_type == null ? "" : "<td>" + _type + "</td>")}{(_minLength == null ? "" : "<td>" + _minLength + "</td>")}{(_fixedLength == null ? "" : "<td>" + _fixedLength + "</td>")}{(_maxLength == null ? "" : "<td>" + _maxLength + "</td>")}{(_pattern == null ? "" : "<td>" + _pattern + "</td>")}</tr>");
                }

                // Finish the table
                swOut.WriteLine("      </table>");
            }
        }

        bool ParseTraverseChildren(XmlNode node)
        {
            bool success = true;

            // Iterate through all of this nodes children
            foreach (XmlNode child in node.ChildNodes)
            {
                // Parse the child node
                ParseNode(child);

                // If the child has further other child nodes then recursively process them
                if (child.HasChildNodes)
                {
                    // ParseNode always returns true, so this result is always true.
                    success &= ParseTraverseChildren(child);
                }
            }

            return success;
        }

        bool ParseNode(XmlNode node)
        {
            // Switch based on the lowercase of the parsed name
            switch (node.LocalName.ToLowerInvariant())
            {
                case "restriction":
                    _type = GetNodeAttribute(node, "base");
                    // Only these literal "xs:"-prefixed bases are renamed. Any other base, or the
                    // same base under a different prefix, is shown as written in the Type column.
                    switch(_type)
                    {
                        case "xs:hexBinary":
                            _type = TYPE_HEX;
                            break;

                        case "xs:integer":
                            _type = TYPE_NUM;
                            break;

                        case "xs:string":
                            _type = TYPE_ALPHA;
                            break;
                    }
                    break;

                case "minlength":
                // minInclusive shares the minimum field with minLength, and the label comes from
                // the type. Example: an xs:integer with minInclusive 1 and maxInclusive 99 gives
                // the headers "Min Value" and "Max Value" with 1 and 99 beneath them.
                case "mininclusive":
                    _minLength = GetNodeAttribute(node, "value");
                    break;

                case "maxlength":
                case "maxinclusive":
                    _maxLength = GetNodeAttribute(node, "value");
                    break;

                case "length":
                    _fixedLength = GetNodeAttribute(node, "value");
                    break;

                case "pattern":
                    _pattern = GetNodeAttribute(node, "value");
                    break;

                case "enumeration":
                    var value = GetNodeAttribute(node, "value");
                    if (value != null)
                    {
                        // The description is the enumeration node's full inner text, which
                        // includes any annotation text. An enumeration without an annotation gives
                        // an empty string, so it adds no Description cell.
                        _enum.Add(new Tuple<string, string>(value, node.InnerText));
                    }
                    break;

                case "union":
                    // memberTypes is a whitespace-separated list. A missing attribute adds no
                    // members.
                    foreach (string memberType in GetNodeAttribute(node, "memberTypes")?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries) ?? new string[0])
                    {
                        _union.Add(memberType);
                    }
                    break;
            }

            return true;
        }
    }
}
