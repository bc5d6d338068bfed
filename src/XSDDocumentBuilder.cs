/*
 * Drives parsing of a root schema and every schema it includes, then writes one HTML page per
 * parsed file. _filesToParse acts as a queue that grows while Parse runs, because each parsed
 * document adds its include targets through AddFileToParse. _documents keeps the successfully
 * parsed ones in that order. Cross-file links are made only after every queued file has parsed,
 * and Parse must run before OutputHtml.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace XSDDocumenter
{
    class XSDDocumentBuilder
    {
        /// <summary>
        /// Made absolute at construction, before Parse changes the current directory, so a relative
        /// output path stays relative to the starting directory.
        /// </summary>
        private readonly string _outputPath;

        private List<string> _filesToParse = new List<string>();
        private List<XSDParsedDocument> _documents = new List<XSDParsedDocument>();

        public XSDDocumentBuilder(string outputPath, string rootPath)
        {
            _outputPath = Path.GetFullPath(outputPath);

            AddFileToParse(rootPath);
        }

        public bool Parse()
        {
            bool success = true;
            string startDirectory = Directory.GetCurrentDirectory();
            // Count is re-read on every pass, so files appended by a document parsed in this loop
            // are parsed later in the same loop; the first failure ends it.
            for (int ii = 0; ii < _filesToParse.Count && success; ii++)
            {
                if (SetWorkingEnvironment(_filesToParse[ii]))
                {
                    XSDParsedDocument xsdDoc = new XSDParsedDocument(this, _filesToParse[ii]);
                    success = xsdDoc.Parse();
                    if (success)
                    {
                        _documents.Add(xsdDoc);
                    }
                    else
                    {
                        Console.WriteLine("Failed to parse file '{0}'", _filesToParse[ii]);
                    }
                }
                else
                {
                    Console.WriteLine("Failed to set working environment for '{0}'", _filesToParse[ii]);
                    success = false;
                }
            }

            // Linking runs only when every file parsed, since a lookup may target any document in
            // _documents.
            if (success)
            {
                success = ResolveReferences();
            }

            //Return current directory back to original starting directory
            Directory.SetCurrentDirectory(startDirectory);

            return success;
        }

        public bool OutputHtml()
        {
            try
            {
                //Creat output directory if needed
                if (!Directory.Exists(_outputPath))
                {
                    Directory.CreateDirectory(_outputPath);
                }

                //Output all documents
                foreach (XSDParsedDocument doc in _documents)
                {
                    doc.OutputHtmlDocument(_outputPath);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Failed to output Html: '{0}'", ex.Message);
                return false;
            }
            return true;
        }

        public void AddFileToParse(string path)
        {
            // Duplicates are caught only by exact string match; include targets arrive already
            // absolute, so one file named the same way is queued once.
            if (!_filesToParse.Contains(path))
            {
                _filesToParse.Add(path);
            }
        }

        public XSDParsedDocument LinkInclude(string schemaLocation, XSDParsedDocument includedByDoc)
        {
            XSDParsedDocument ret = null;

            foreach(XSDParsedDocument doc in _documents)
            {
                // Matching is on file name alone and ignores case, so 'Common.xsd' in any folder
                // matches a parsed 'common.xsd'; the first such document wins and records the
                // includer.
                if (Path.GetFileName(schemaLocation).ToLower() == Path.GetFileName(doc.FilePath).ToLower())
                {
                    doc.AddIncludedBy(includedByDoc);
                    ret = doc;
                    break;
                }
            }

            return ret;
        }

        private bool SetWorkingEnvironment(string filePath)
        {
            string dirPath =  Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileName(filePath);
            // A bare file name has an empty directory part, which leaves the current directory as
            // it is.
            if (dirPath.Length > 0)
            {
                try
                {
                    Directory.SetCurrentDirectory(dirPath);
                }
                catch
                {
                    Console.WriteLine("Failed to set working directory");
                    return false;
                }
            }

            if (!File.Exists(fileName))
            {
                Console.WriteLine("ERROR: File '{0}/{1}' not found", dirPath.Length > 0 ? dirPath : ".", fileName);
                return false;
            }
            return true;
        }

        private bool ResolveReferences()
        {
            foreach (XSDParsedDocument doc in _documents)
            {
                if (!doc.ResolveDocumentReferences())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
