/*
 * Parses one XSD file into lists of top-level elements, simple types, complex types, attributes
 * and includes, links references against itself and the files it includes, and writes its HTML
 * page. Parse walks the nodes depth-first and dispatches on local name. Nested elements and
 * attributes attach to whichever top-level element or complex type was added last, so the node
 * order in the file decides ownership. ResolveDocumentReferences must run after the builder has
 * parsed every file, and OutputHtmlDocument needs those links and a schema root.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace XSDDocumenter
{
    class XSDParsedDocument
    {
        /// <summary>
        /// Queues include files during parsing and finds the parsed documents for includes during
        /// linking.
        /// </summary>
        private XSDDocumentBuilder _parent;
        private readonly string _fileName;
        /// <summary>
        /// Set by the schema node; the element, complex type and attribute handlers compare parents
        /// against its node, so it must be set before any of them run.
        /// </summary>
        private XSDParsedSchema _rootSchema;

        /// <summary>
        /// Each list keeps file order, which both the name lookups and the HTML sections follow.
        /// </summary>
        private List<XSDParsedInclude> _includes;
        /// <summary>
        /// Documents whose includes resolved to this one, added by the builder while they link.
        /// </summary>
        private List<XSDParsedDocument> _includedByDoc;
        private List<XSDParsedElement> _elements;
        private List<XSDParsedType> _types;
        private List<XSDParsedAttribute> _attributes;
        private List<XSDParsedComplexType> _complexTypes;

        /// <summary>
        /// Passed as the isRoot flag to a top-level element only while ParseNodeElement has not yet
        /// finished any element.
        /// </summary>
        private bool _firstElement;

        /// <summary>
        /// Only sets up names and empty lists; nothing is read from the file until Parse.
        /// </summary>
        public XSDParsedDocument(XSDDocumentBuilder parent, string filePath)
        {
            _parent = parent;
            FilePath = filePath;
            _fileName = Path.GetFileName(FilePath);
            // For 'Schema-cfg_emv.xsd' this gives 'cfg_emv'; every 'schema-' in the lowercased
            // name is removed.
            Name = Path.GetFileNameWithoutExtension(FilePath).ToLower().Replace("schema-", "");

            _includes = new List<XSDParsedInclude>();
            _includedByDoc = new List<XSDParsedDocument>();

            _elements = new List<XSDParsedElement>();
            _types = new List<XSDParsedType>();
            _complexTypes = new List<XSDParsedComplexType>();
            _attributes = new List<XSDParsedAttribute>();

            _rootSchema = null;
            _firstElement = true;
        }

        public string FilePath { get; }
        /// <summary>
        /// The same transformation as Name plus '.html', for example 'cfg_emv.html'; other pages
        /// use it as their link target.
        /// </summary>
        public string HtmlFileName => Path.GetFileNameWithoutExtension(FilePath.ToLower()).Replace("schema-", "") + ".html";
        public string Name { get; }


        /// <summary>
        /// Static so that the entry point can use it; the extension test ignores case and comes
        /// before the existence test.
        /// </summary>
        public static bool ValidatePath(string path)
        {
            bool ret = true;
            if (!path.ToLower().EndsWith(".xsd"))
            {
                Console.WriteLine("'{0}' not an XML Schema (.xsd) file", path);
                ret = false;
            }
            else if(!File.Exists(path))
            {
                Console.WriteLine("XML Schema file '{0}' not found", path);
                ret = false;
            }
            return ret;         
        }

        public bool Parse()
        {
            bool ret = true;
            Console.WriteLine("--- Documenting '{0}' ---", FilePath);

            // Uses the bare file name because the builder has made this file's directory current;
            // the check runs again here because include targets were only queued, not checked.
            if (ValidatePath(_fileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_fileName);
                ret = ParseTraverseChildren(doc);
            }
            else
            {
                Console.WriteLine("Invalid path {0}", _fileName);
                ret = false;
            }
            Console.WriteLine("Documentation {0}", ret ? "successful" : "failed");
            return ret;
        }

        public bool ResolveDocumentReferences()
        {
            bool ret = true;
            // Includes are linked before elements, so each IncludeResolved is set before the
            // element lookups below follow it; the first unresolved include ends this loop but not
            // the method.
            foreach (XSDParsedInclude inc in _includes)
            {
                string fileString = inc.SchemaLocation;
                if (fileString != null)
                {
                    XSDParsedDocument target = _parent.LinkInclude(fileString, this);
                    if (target == null)
                    {
                        Console.WriteLine("Failed resolve of include '{0}' in '{1}' of file '{2}'", inc.SchemaLocation, Name, FilePath);
                        ret = false;
                        break;
                    }
                    inc.IncludeResolved = target;
                }
            }

            // Top-level elements and complex types resolve together, and the first failure stops
            // the loop.
            foreach (XSDParsedElement element in _elements.Concat(_complexTypes))
            {
                if (!element.ResolveElementReferences())
                {
                    Console.WriteLine("Failed resolve of element '{0}' in '{1}' of file '{2}'", element.Name, Name, FilePath);
                    ret = false;
                    break;
                }
            }
            // All stops at the first attribute that fails, and the AND keeps any earlier failure.
            ret &= _attributes.All(attrib => attrib.ResolveElementReferences());
            return ret;
        }

        /// <summary>
        /// Matches by exact, case-sensitive name and records the referrer on the hit. When nothing
        /// matches here and followIncludes is set, each directly included document is searched with
        /// followIncludes cleared, so lookups go one level deep: if A includes B and B includes C,
        /// a ref in A to an element only in C returns null.
        /// </summary>
        public XSDParsedElement LinkGetElementReference(string refTarget, XSDParsedElement referencedBy, bool followIncludes)
        {
            XSDParsedElement target = null;
            foreach (XSDParsedElement element in _elements)
            {
                if (refTarget == element.Name)
                {
                    element.AddReferencedBy(referencedBy);
                    target = element;
                    break;
                }           
            }

            if (followIncludes && target == null)
            {
                foreach (XSDParsedInclude inc in _includes)
                {
                    target = inc.IncludeResolved.LinkGetElementReference(refTarget, referencedBy, false);
                    if (target != null)
                    {
                        break;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Looks in simple types by name attribute, then in complex types, then one level into
        /// includes as in LinkGetElementReference. A simple type hit records the user through
        /// AddTypeof, and a complex type hit through AddReferencedBy. A null type name returns null
        /// without searching.
        /// </summary>
        public XSDParsed LinkGetTypeReference(string typeTarget, XSDParsedElement typeOf, bool followIncludes)
        {
            XSDParsed target = null;
            if (typeTarget != null)
            {
                foreach (XSDParsedType type in _types)
                {
                    if (typeTarget == type.NodeName)
                    {
                        type.AddTypeof(typeOf);
                        target = type;
                        break;
                    }
                }

                if (target == null)
                { 
                    foreach (XSDParsedComplexType type in _complexTypes)
                    {
                        if (typeTarget == type.Name)
                        {
                            type.AddReferencedBy(typeOf);
                            target = type;
                            break;
                        }
                    }
                }

                if (followIncludes && target == null)
                {
                    foreach (XSDParsedInclude inc in _includes)
                    {
                        target = inc.IncludeResolved.LinkGetTypeReference(typeTarget, typeOf, false);
                        if (target != null)
                        {
                            break;
                        }
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Same lookup order and one-level include rule as LinkGetElementReference, applied to
        /// top-level attributes.
        /// </summary>
        public XSDParsedAttribute LinkGetAttributeReference(string refTarget, XSDParsedElement referencedBy, bool followIncludes)
        {
            XSDParsedAttribute target = null;
            foreach (XSDParsedAttribute attrib in _attributes)
            {
                if (refTarget == attrib.Name)
                {
                    attrib.AddReferencedBy(referencedBy);
                    target = attrib;
                    break;
                }
            }

            if (followIncludes && target == null)
            {
                foreach (XSDParsedInclude inc in _includes)
                {
                    target = inc.IncludeResolved.LinkGetAttributeReference(refTarget, referencedBy, false);
                    if (target != null)
                    {
                        break;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// No duplicate check: a document that includes this one twice is listed twice.
        /// </summary>
        public void AddIncludedBy(XSDParsedDocument includedByDoc)
        {
            _includedByDoc.Add(includedByDoc);
        }

        /// <summary>
        /// The using declaration closes the file when the method returns. The script is written
        /// after the content div so that the spans it attaches handlers to already exist when it
        /// runs.
        /// </summary>
        public void OutputHtmlDocument(string outputPath)
        {
            string title = GetHtmlTitle();
            using HtmlStreamWriter swOut = new HtmlStreamWriter(Path.Combine(outputPath, HtmlFileName));
            // WriteLine trims the leading spaces of these literals and indents from its tag count
            // instead: '<html>' prints at level 0, '<head>' at 1, '<title>...</title>' and
            // '<style>' at 2, and '</style>' drops back to 2.
            swOut.WriteLine("<html>");
            swOut.WriteLine("  <head>");
            swOut.WriteLine("    <title>{0}</title>", title);
            swOut.WriteLine("    <style>");
            // Raw lines keep their literal spaces and leave the indent count untouched.
            swOut.WriteLineRaw("      *, *:before, *:after {-webkit-box-sizing:border-box; -moz-box-sizing:border-box; box-sizing:border-box;}");
            swOut.WriteLineRaw("      table {border-collapse:collapse;}");
            swOut.WriteLineRaw("      table, td, th {border:1px solid black;}");
            swOut.WriteLineRaw("      tr:hover {background-color:#DDDDFF;}");
            swOut.WriteLineRaw("      td {padding-left:5px; padding-right:5px; padding-top:0px; padding-bottom:0px;}");
            swOut.WriteLineRaw("      :target {background-color:#FFa500;}");
            swOut.WriteLineRaw("      h1, h2, h3, h4 {margin-top:5px; margin-bottom:5px;}");
            swOut.WriteLineRaw("      div {padding:20px 0px 20px 0px; margin:0px 20px 0px 20px;}");
            swOut.WriteLineRaw("      p {margin-top:5px;}");
            OutputHtmlDiagramStyle(swOut);
            swOut.WriteLine("    </style>");
            swOut.WriteLine("  </head>");
            swOut.WriteLine("  <body>");
            swOut.WriteLine("    <div class=\"container\">");
            swOut.WriteLine("      <h1>{0}</h1>", title);
            OutputHtmlDocumentDescription(swOut);
            OutputHtmlDocumentIncludes(swOut);
            OutputHtmlDocumentDiagram(swOut);
            OutputHtmlDocumentElements(swOut);
            OutputHtmlDocumentAttributes(swOut);
            OutputHtmlDocumentTypes(swOut);
            swOut.WriteLine("    </div>");
            OutputHtmlDiagramScript(swOut);
            swOut.WriteLine("  </body>");
            swOut.WriteLine("</html>");
        }

        public void OutputHtmlDocumentDescription(HtmlStreamWriter swOut)
        {
            // Requires a schema root; documentation comes back empty when absent, so the paragraph
            // is skipped.
            string description = _rootSchema.GetNodeDocumentation();
            if (description != null && description.Length > 0)
            {
                swOut.WriteLine("      <p>{0}</p>", description);
            }
        }

        public void OutputHtmlDocumentDiagram(HtmlStreamWriter swOut)
        {
            if (_elements.Count > 0)
            {
                // The first element is always drawn; later ones only when some referrer is in
                // another document, so elements referenced only from this file get no tree of
                // their own here.
                bool drawRoot = true;
                swOut.WriteLine("      <h4 id=\"Diagram\">XML Tree Diagram</h4>");
                foreach (XSDParsedElement elem in _elements)
                {
                    if (drawRoot || elem.ReferencedBy.Any(x => x.ParentDocument != this))
                    {
                        // Documents that no other document includes, and elements that nothing refers
                        // to, draw their trees flat, with no link back to a parent.
                        bool flatEnabled = _includedByDoc.Count == 0 || elem.ReferencedBy.Count == 0;
                        swOut.WriteLine("      <div id=\"hierarchy\">");
                        if (!flatEnabled)
                        {
                            // Several referrers show "..."; a single one links back to that
                            // referrer's diagram.
                            if (elem.ReferencedBy.Count > 1)
                            {
                                swOut.WriteLine("        <span class=\"shrinkable\">...</span>");
                            }
                            else
                            {
                                // Reached only with exactly one referrer, since zero referrers
                                // make flatEnabled true.
                                swOut.WriteLine("        <span class=\"shrinkable\"><a href=\"{0}#Diagram\">[{1}]</a></span>",
                                        elem.ReferencedBy.ElementAt(0).ParentDocument.HtmlFileName, elem.ReferencedBy.ElementAt(0).Name);
                            }
                            // The shrinkable span and this list share a parent, and the click
                            // handler in the script searches that parent for the '.active' list to
                            // hide.
                            swOut.WriteLine("        <ul class=\"active\">");
                            swOut.WriteLine("          <li class=\"sole\">");
                        }
                        elem.OutputHtmlDiagram(swOut, this, false);
                        if (!flatEnabled)
                        {
                            swOut.WriteLine("          </li>");
                            swOut.WriteLine("        </ul>");
                        }
                        swOut.WriteLine("      </div>");
                    }
                    drawRoot = false;
                }
            }
        }

        public void OutputHtmlDiagramStyle(HtmlStreamWriter swOut)
        {
            // Emitted only when the diagram will be, under the same test as in
            // OutputHtmlDocumentDiagram.
            if (_elements.Count > 0)
            {
                swOut.WriteLineRaw("      #hierarchy {position:relative;}");
                swOut.WriteLineRaw("      #hierarchy .shrinkable {cursor:pointer; -webkit-user-select:none; -moz-user-select:none; -ms-user-select:none; user-select:none; border:2px solid #551A8B; background-color:#FFEEFF;}");
                swOut.WriteLineRaw("      #hierarchy .expandable {cursor:pointer; -webkit-user-select:none; -moz-user-select:none; -ms-user-select:none; user-select:none; border:2px solid #0000EE; background-color:#EEEEFF;}");
                // '.nested' follows '.active' and '.shown' follows '.nested', so on an element
                // carrying several of them the later display rule wins: active plus nested hides,
                // nested plus shown shows.
                swOut.WriteLineRaw("      #hierarchy .active {display:block;}");
                swOut.WriteLineRaw("      #hierarchy .nested {display:none;}");
                swOut.WriteLineRaw("      #hierarchy .shown {display:block;}");
                swOut.WriteLineRaw("      #hierarchy .shrink {background-color:#EEEEFF; border:2px solid #0000EE;}");
                swOut.WriteLineRaw("      #hierarchy .expand {background-color:#FFEEFF; border:2px solid #551A8B;}");
                swOut.WriteLineRaw("      #hierarchy li {list-style:none; position:relative; min-height:30px;}");
                swOut.WriteLineRaw("      #hierarchy ul {padding-left:0; position:relative; margin-left:250px; list-style-type:none;}");
                swOut.WriteLineRaw("      #hierarchy ul:before {content:\"\"; width:50px; border-top:2px solid #aaa9dc; position:absolute; left:-100px; top:50%; margin-top:1px;}");
                swOut.WriteLineRaw("      #hierarchy li:before {content:\"\"; height:100%; border-left:2px solid #aaa9dc; position:absolute; left:-50px;}");
                swOut.WriteLineRaw("      #hierarchy li:after {content:\"\"; width:50px; border-top:2px solid #aaa9dc; position:absolute; left:-50px; top:50%; margin-top:1px;}");
                swOut.WriteLineRaw("      #hierarchy li:first-child:before {width:10px; height:50%; top:50%; margin-top:2px; border-radius:10px 0 0 0;}");
                swOut.WriteLineRaw("      #hierarchy li:first-child:after {height:10px; border-radius:10px 0 0 0;}");
                swOut.WriteLineRaw("      #hierarchy li:last-child:before {width:10px; height:50%; border-radius:0 0 0 10px;}");
                swOut.WriteLineRaw("      #hierarchy li:last-child:after {height:10px; border-top:none; border-bottom:2px solid #aaa9dc; border-radius:0 0 0 10px; margin-top:-9px;}");
                // A lone child gets no vertical connector, only the horizontal stub from its
                // parent.
                swOut.WriteLineRaw("      #hierarchy li.sole:before {display:none;}");
                swOut.WriteLineRaw("      #hierarchy li.sole:after {width:50px; height:0; margin-top:1px; border-radius:0;}");
                swOut.WriteLineRaw("      #hierarchy span {display:block; min-width:150px; padding:2px 5px; line-height:15px; text-align:center; border:2px solid #aaa9dc; border-radius:5px; position:absolute; left:0; top:50%; margin-top:-10px; font-size:small; background-color:#FFFFFF; z-index:1000;}");
            }
        }

        public void OutputHtmlDiagramScript(HtmlStreamWriter swOut)
        {
            if (_elements.Count > 0)
            {
                // The script tags go through WriteLine so that the indent count stays balanced.
                // The body goes raw, which also matters because 'i < toggler.length' contains '<
                // ', and WriteLine would count that as an opening tag.
                swOut.WriteLine("    <script>");
                swOut.WriteLineRaw("      var i;");
                swOut.WriteLineRaw("      var toggler = document.getElementsByClassName(\"shrinkable\");");
                swOut.WriteLineRaw("      for (i = 0; i < toggler.length; i++)");
                swOut.WriteLineRaw("      {");
                // Clicking a shrinkable span hides or shows the first '.active' list under its
                // parent and swaps its own border colours.
                swOut.WriteLineRaw("        toggler[i].addEventListener(\"click\", function() {");
                swOut.WriteLineRaw("          this.parentElement.querySelector(\".active\").classList.toggle(\"nested\");");
                swOut.WriteLineRaw("          this.classList.toggle(\"shrink\");");
                swOut.WriteLineRaw("        });");
                swOut.WriteLineRaw("      }");
                swOut.WriteLineRaw("      toggler = document.getElementsByClassName(\"expandable\");");
                swOut.WriteLineRaw("      for (i = 0; i < toggler.length; i++)");
                swOut.WriteLineRaw("      {");
                // Clicking an expandable span reveals or hides the first '.nested' block under its
                // parent.
                swOut.WriteLineRaw("        toggler[i].addEventListener(\"click\", function() {");
                swOut.WriteLineRaw("          this.parentElement.querySelector(\".nested\").classList.toggle(\"shown\");");
                swOut.WriteLineRaw("          this.classList.toggle(\"expand\");");
                swOut.WriteLineRaw("        });");
                swOut.WriteLineRaw("      }");
                swOut.WriteLine("    </script>");
            }
        }

        public void OutputHtmlDocumentElements(HtmlStreamWriter swOut)
        {
            foreach (XSDParsedElement elem in _elements)
            {
                elem.OutputHtmlElement(swOut);
            }
        }

        public void OutputHtmlDocumentAttributes(HtmlStreamWriter swOut)
        {
            if (_attributes.Count > 0)
            {
                swOut.WriteLine("      <h2>Attributes</h2>");
                foreach (XSDParsedAttribute attrib in _attributes)
                {
                    swOut.WriteLine("      <h3 id=\"{0}\">{0}</h3>", attrib.Name);
                    // Reuses the attribute table writer with a one-item list, under an h3 whose id
                    // is the link anchor.
                    XSDParsedAttribute.OutputHtmlAttributes(swOut, new List<XSDParsedAttribute> { attrib });
                    attrib.OutputHtmlReferencedBy(swOut);
                }
            }
        }

        public void OutputHtmlDocumentTypes(HtmlStreamWriter swOut)
        {
            if (_types.Count > 0 || _complexTypes.Count > 0)
            {
                swOut.WriteLine("      <h2>Types</h2>");
                // Complex types are written before simple types; the heading appears if either
                // list is non-empty.
                foreach (XSDParsedComplexType type in _complexTypes)
                {
                    type.OutputHtmlComplexType(swOut);
                }

                foreach (XSDParsedType type in _types)
                {
                    type.OutputHtmlType(swOut);
                }
            }
        }

        public void OutputHtmlDocumentIncludes(HtmlStreamWriter swOut)
        {
            if (_includes.Count > 0)
            {
                string htmlLine = "";
                swOut.WriteLine("      <h4>Includes:</h4>");
                // Output runs only after successful linking, so every stored include has
                // IncludeResolved set here.
                foreach (XSDParsedInclude inc in _includes)
                {
                    string htmlDoc = inc.IncludeResolved.HtmlFileName;
                    if (htmlDoc != null)
                    {
                        // The label is the page name with '.xsd', so 'cfg_emv.html' shows as
                        // 'cfg_emv.xsd' even when the file on disk was 'Schema-cfg_emv.xsd'.
                        string html = Path.GetFileNameWithoutExtension(htmlDoc) + ".xsd";
                        // Entries after the first are prefixed with ', '.
                        htmlLine += string.Format("{0}<a href=\"{1}\">{2}</a>",
                                htmlLine.Length == 0 ? "" : ", ", htmlDoc, html);
                    }
                }
                swOut.WriteLine("      <p>&nbsp;" + htmlLine + "</p>");
            }
            if (_includedByDoc.Count > 0)
            {
                string htmlLine = "";
                swOut.WriteLine("      <h4>Included by:</h4>");
                foreach(XSDParsedDocument doc in _includedByDoc)
                {
                    string html = Path.GetFileNameWithoutExtension(doc.HtmlFileName) + ".xsd";
                    htmlLine += string.Format("{0}<a href=\"{1}\">{2}</a>",
                            htmlLine.Length == 0 ? "" : ", ", doc.HtmlFileName, html);
                }
                swOut.WriteLine("      <p>&nbsp;" + htmlLine + "</p>");
            }
        }

        /// <summary>
        /// Recursively check all of the nodes in the XML doc
        /// </summary>
        /// <param name="node">Starting parent node</param>
        /// <returns>Status of recusive tree check</returns>
        private bool ParseTraverseChildren(XmlNode node)
        {
            bool ret = true;

            // Pre-order: a node is handled before its children, so an element or complex type is
            // already in its list when its nested nodes arrive.
            foreach (XmlNode localNode in node.ChildNodes)
            {
                ParseNode(localNode);
                if (localNode.HasChildNodes)
                {
                    ret &= ParseTraverseChildren(localNode);
                }
            }

            return ret;
        }

        /// <summary>
        /// Parse an XML node, identifying if it is relevant and to be output in the report
        /// </summary>
        private bool ParseNode(XmlNode node)
        {
            // The local name drops the namespace prefix, and lowering it makes the match ignore
            // case. Other node kinds are skipped here, but the caller still walks their children.
            switch (node.LocalName.ToLower())
            {
                case "schema":
                    return ParseNodeSchema(node);

                case "include":
                    return ParseNodeInclude(node);

                case "element":
                    return ParseNodeElement(node);

                case "simpletype":
                    return ParseNodeSimpleType(node);

                case "complextype":
                    return ParseNodeComplexType(node);

                case "attribute":
                    return ParseNodeAttribute(node);

                default:
                    break;
            }
            return true;
        }


        /// <summary>
        /// Parse the main Document :schema root node
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeSchema(XmlNode node)
        {
            // A second schema node only warns and then replaces the root.
            if (_rootSchema != null)
            {
                Console.WriteLine("WARNING: Already have a root schema node");
            }
            _rootSchema = new XSDParsedSchema(this, node);
            return true;
        }

        /// <summary>
        /// Parse an XSD include element and add the document of the include
        /// to the _parent list of documents to parse
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeInclude(XmlNode node)
        {
            // Includes without a schemaLocation are ignored entirely.
            string schemaLocation = XSDParsed.GetNodeAttribute(node, "schemaLocation");
            if (schemaLocation != null)
            {
                _includes.Add(new XSDParsedInclude(this, node));
                // Made absolute while this file's directory is current, since the include is relative to it.
                _parent.AddFileToParse(Path.GetFullPath(schemaLocation));
            }
            return true;
        }

        /// <summary>
        /// Parse an XSD element.  XSD elements have special considerations:
        /// 1) XSD elements that are non-complex directly under the schema root must be kept 
        ///     with the Document as the user documentation.  These are identified and added 
        ///     to the appropriate list and represent the main documentation for the file.
        /// 2) XSD elements that are complex may have children XSD elements directly or may 
        ///     have reference children XSD elements.  These need to be linked appropriately 
        ///     to allow for drawing a hirarchial diagram.
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeElement(XmlNode node)
        {
            // Needs _rootSchema, which is set first because the schema node is an ancestor of
            // every element.
            if (node.ParentNode == _rootSchema.Node)
            {
                _elements.Add(new XSDParsedElement(this, null, node, _firstElement));
            }
            else
            {
                // A parent or grandparent that is a named complexType, as in
                // complexType/sequence/element, sends the node to ParseNodeComplexType, which adds
                // it to the last complex type when it has a name or ref.
                if (IsChildOfNamed(node, "complextype", null, 2))
                {
                    return ParseNodeComplexType(node);
                }
                // Any other nested element, whatever its real depth, becomes a child of the most
                // recent top-level element; Last throws when no top-level element has been seen
                // yet.
                XSDParsedElement parent = _elements.Last();
                parent.AddChild(new XSDParsedElement(this, parent, node, false));
            }
            _firstElement = false;
            return true;
        }

        /// <summary>
        /// Parse an XSD simple type.
        /// Simple types are non-complex types found under the schema root.
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeSimpleType(XmlNode node)
        {
            // Unnamed simple types, such as those defined inline, are not listed.
            string name = XSDParsed.GetNodeAttribute(node, "name");
            if (name != null)
            {
                _types.Add(new XSDParsedType(this, node));
            }
            return true;
        }

        /// <summary>
        /// Parse an XSD complex type.
        /// Complex types may be named or unnamed.  There are two variations:
        /// 1) complex type underneath the schema root.  These are to be kept
        ///     as a list of possible complex types to link references to later.
        /// 2) complex type underneath an element.  These are to be handled the
        ///     same as an element.
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeComplexType(XmlNode node)
        {
            string complexName = XSDParsed.GetNodeAttribute(node, "name");
            // Unnamed complex types are skipped; their content is picked up by the elements under
            // them. Element refs of a named complex type are kept as its children.
            if (complexName != null || XSDParsed.GetNodeAttribute(node, "ref") != null)
            {
                // Reached by complexType nodes and by element nodes passed on from
                // ParseNodeElement; only nodes directly under the schema become complex types of
                // this document, and the others join the last one.
                if (node.ParentNode == _rootSchema.Node)
                {
                    _complexTypes.Add(new XSDParsedComplexType(this, null, node, false));
                }
                else
                {
                    XSDParsedComplexType parent = _complexTypes.Last();
                    parent.AddChild(new XSDParsedElement(this, parent, node, false));
                }
            }
            return true;

        }

        /// <summary>
        /// Parse an XSD attribute.
        /// Attributes may be defined under the schema root or under elements and 
        /// handled appropriately.
        /// </summary>
        /// <param name="node">XML node</param>
        /// <returns>Success indication</returns>
        private bool ParseNodeAttribute(XmlNode node)
        {
            // Top-level attributes are kept for the Attributes section and for ref lookups.
            if (node.ParentNode == _rootSchema.Node)
            {
                _attributes.Add(new XSDParsedAttribute(this, null, node));
            }
            else
            {
                // Attributes of a named complexType belong to that type; other nested attributes go
                // to the last top-level element.
                XSDParsedElement parent = IsChildOfNamed(node, "complextype", null, 2) ? _complexTypes.Last() : _elements.Last();
                parent.AddAttribute(new XSDParsedAttribute(this, parent, node));
            }
            return true;
        }

        /// <summary>
        /// Check an XML element, recursively, to identify if it has ancestors of a particular type or name
        /// </summary>
        /// <param name="node">Current node to check</param>
        /// <param name="xsdElementType">XSD type to compare against</param>  
        /// <param name="name">Element name to compare with</param>  
        /// <param name="depth">Recusrive depth</param>  
        private bool IsChildOfNamed(XmlNode node, string xsdElementType, string name, int depth)
        {
            // Three modes. With a type, an ancestor matches when its local name equals the type
            // ignoring case and it has a name attribute. With only a name, it matches when its
            // name attribute equals that name. With neither, any parent matches. A null node or
            // parent gives false.
            if (node == null)
            {
                return false;
            }

            XmlNode parentNode = node.ParentNode;
            if (parentNode == null)
            {
                return false;
            }
            string parentName = XSDParsed.GetNodeAttribute(parentNode, "name");
            if (xsdElementType != null)
            {
                if (parentNode.LocalName.ToLower() == xsdElementType.ToLower() && parentName != null)
                {
                    return true;
                }
            }
            else if (name != null)
            {
                if (name == parentName)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            // Pre-decrement: depth 2 checks the parent, then recurses once to check the
            // grandparent; depth 1 checks the parent only.
            if (--depth > 0)
            {
                return IsChildOfNamed(parentNode, xsdElementType, name, depth);
            }

            return false;
        }

        private string GetHtmlTitle()
        {
            // Splits the cleaned file name on underscores and maps known abbreviations, and every
            // other word gets an upper-case first letter: 'cfg_emv_term' becomes 'Configuration:
            // EMV Terminal' and 'my_list' becomes 'My List'.
            string[] words = Name.Split('_');
            for (int ii = 0; ii < words.Length; ii++)
            {
                switch (words[ii].ToLower())
                {
                    case "cfg":
                        words[ii] = "Configuration:";
                        break;
                    case "ctls":
                        words[ii] = "Contactless";
                        break;
                    case "emv":
                        words[ii] = "EMV";
                        break;
                    case "rsa":
                        words[ii] = "RSA";
                        break;
                    case "sec":
                        words[ii] = "Security";
                        break;
                    case "secscrns":
                        words[ii] = "Secure Screens";
                        break;
                    case "term":
                        words[ii] = "Terminal";
                        break;
                    case "iso":
                        words[ii] = "ISO";
                        break;
                    default:
                        words[ii] = words[ii].First().ToString().ToUpper() + words[ii].Substring(1);
                        break;
                }
            }
            return string.Join(" ", words);
        }
    }
}
