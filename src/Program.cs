/*
 * Entry point: checks that the first argument names an existing .xsd file and that the optional
 * second argument is a usable output directory, defaulting to the current one. It then parses the
 * schema and its includes and writes the HTML pages. HTML output runs only after a successful
 * parse. The process returns 0 on success and 1 on any failure; with any other argument count it
 * prints usage and returns 1.
 */
using System;
using System.IO;

namespace XSDDocumenter
{
    class Program
    {
        enum ExitCode { Success = 0, ValidationFailed};

        static int Main(string[] args)
        {
            bool success = false;

            //Get directory path and verify contents
            if (args.Length == 1 || args.Length == 2)
            {
                Console.WriteLine("XSD Documenter Starting\r\n");

                //verify output file
                if (XSDParsedDocument.ValidatePath(args[0]))
                {
                    string outputPath = Directory.GetCurrentDirectory();
                    if (args.Length == 2)
                    {
                        outputPath = args[1];
                    }
                    if (PathValid(outputPath))
                    {
                        XSDDocumentBuilder xsdBuilder = new XSDDocumentBuilder(outputPath, args[0]);
                        success = xsdBuilder.Parse();
                        if (success)
                        {
                            success = xsdBuilder.OutputHtml();
                        }
                    }
                }

                //finished
                Console.WriteLine("\r\nXSD Documenter Exiting {0}", (success ? "Successfully." : "Unsuccessfully"));
            }
            else
            {
                Usage();
            }

            return ((success) ? (int)ExitCode.Success : (int)ExitCode.ValidationFailed);
        }

        /// <summary>
        /// Only checks that a FileInfo can be built from the path, and its constructor throws on a
        /// malformed path; the location need not exist, because the builder creates the directory
        /// later.
        /// </summary>
        static bool PathValid(string path)
        {
            FileInfo fi = null;
            try
            {
                fi = new FileInfo(path);
            }
            catch
            {
                Console.WriteLine("Path '{0}' Not a valid target", path);
            }
            return (fi != null);
        }

        static void Usage()
        {
            Console.WriteLine("--- XSD Documentation Tool ---");
            Console.WriteLine("Usage:");
            Console.WriteLine("       XSDDocumenter [XSD File] [Output Path]");
            Console.WriteLine("       XSD File:    Relative or absolute path to XSD schema to document.");
            Console.WriteLine("                    Files that are in <xs:include> will also be documented");
            Console.WriteLine("       Output Path: Relative or absolute path to directory for html output.");
            Console.WriteLine("Returns:");
            // Lists every ExitCode value with its number, so the usage text follows the enum.
            foreach (ExitCode code in Enum.GetValues(typeof(ExitCode)))
            {
                Console.WriteLine("         {0}: {1}", ((int)code).ToString(), code.ToString());
            }
        }

    }
}
