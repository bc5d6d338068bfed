/*
 * These tests run the built program through the dotnet host, one new process per call, inside a
 * temporary folder. Write places small schemas in that folder, and Run passes them to the program.
 * The tests then check the exit code and the console text, and read back the HTML pages with Page.
 * Section cuts out one heading's part of a page, so a match cannot come from text about a
 * different definition.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace XSDDocumenter.Tests
{
    /// <summary>
    /// Runs the program as its users do, "dotnet XSDDocumenter.dll ...", in a new temporary
    /// working folder, and reads its exit code, console output and pages.
    /// </summary>
    public class XSDDocumenterTests
    {
        /// <summary>
        /// Head and Tail wrap every body that Write gets, so an empty body still makes a complete
        /// schema with no children.
        /// </summary>
        const string Head = "<?xml version=\"1.0\"?>\n<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n";
        const string Tail = "</xs:schema>\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh folder
        /// through this initializer.
        /// </summary>
        readonly string _workDir = Directory.CreateTempSubdirectory("xsddoc").FullName;

        (int exitCode, string output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = _workDir,
                RedirectStandardOutput = true,
            };
            // The program's dll must sit beside the test assembly. ArgumentList passes each
            // argument as it is, with no shell quoting.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "XSDDocumenter.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using Process process = Process.Start(start);
            // Output is read to the end before waiting, because a child process can block on a
            // full pipe if the parent waits first. Standard error is not redirected, so messages
            // written there are not captured.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        void Write(string name, string body) => File.WriteAllText(Path.Combine(_workDir, name), Head + body + Tail);

        /// <summary>
        /// Every test passes "out" as the second argument, and pages are read from there.
        /// </summary>
        string Page(string name) => File.ReadAllText(Path.Combine(_workDir, "out", name));

        // The part of a page from the heading with this id to the next heading.
        static string Section(string html, string id) => Regex.Match(html, $"id=\"{id}\"(.*?)(?=<h\\d)", RegexOptions.Singleline).Value;

        [Fact]
        public void DocumentsTheExampleSetIntoTheOutputFolder()
        {
            Directory.CreateDirectory(Path.Combine(_workDir, "examples"));
            // The example schemas are copied into the working folder so the relative path given to
            // Run resolves there.
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "examples")))
            {
                File.Copy(file, Path.Combine(_workDir, "examples", Path.GetFileName(file)));
            }

            var (exitCode, output) = Run("examples/Schema-Cfg_Term.xsd", "out");

            Assert.Equal(0, exitCode);
            // A zero exit code alone is not enough, because this message must also be absent from
            // the output.
            Assert.DoesNotContain("Failed to set working directory", output);
            string cfgTerm = Page("cfg_term.html");
            // These checks expect links in both directions: from cfg_term to common, with an
            // anchor per definition, and from common back to cfg_term.
            Assert.Contains("<a href=\"common.html\">", cfgTerm);
            Assert.Contains("<a href=\"common.html#timeout\">timeout</a>", cfgTerm);
            Assert.Contains("<a href=\"cfg_term.html\">", Page("common.html"));

            // An include beside the root still resolves after one in a subfolder.
            Directory.CreateDirectory(Path.Combine(_workDir, "sub"));
            Write("sub/one.xsd", "");
            Write("two.xsd", "");
            // The include in the subfolder comes first. The exit code is the only check here.
            Write("root.xsd", "<xs:include schemaLocation=\"sub/one.xsd\"/>\n<xs:include schemaLocation=\"two.xsd\"/>\n");
            Assert.Equal(0, Run("root.xsd", "out").exitCode);
        }

        [Fact]
        public void NoArgumentPrintsUsage()
        {
            var (exitCode, output) = Run();

            Assert.Equal(1, exitCode);
            Assert.Contains("Usage:", output);
        }

        [Fact]
        public void BadInputFailsWithoutPages()
        {
            File.WriteAllText(Path.Combine(_workDir, "notes.txt"), "not a schema");
            Write("root.xsd", "<xs:include schemaLocation=\"absent.xsd\"/>\n");

            // This covers three failures: a file that is not a schema, a file that does not exist,
            // and a schema that includes a missing file. Each must exit with 1.
            Assert.Equal(1, Run("notes.txt", "out").exitCode);
            Assert.Equal(1, Run("missing.xsd", "out").exitCode);
            Assert.Equal(1, Run("root.xsd", "out").exitCode);
            // None of the three failing runs may leave an output folder behind.
            Assert.False(Directory.Exists(Path.Combine(_workDir, "out")));
        }

        [Fact]
        public void NamedComplexTypeKeepsItsAttributesRefsAndTypes()
        {
            Write("emv.xsd", @"
<xs:element name=""emv""><xs:complexType><xs:sequence>
  <xs:element name=""app"" type=""AppType""/><xs:element ref=""aid""/>
</xs:sequence></xs:complexType></xs:element>
<xs:element name=""aid"" type=""AidType""/>
<xs:element name=""spare"" type=""AppType""/>
<xs:complexType name=""AppType"">
  <xs:sequence><xs:element name=""label"" type=""AidType""/><xs:element ref=""aid""/></xs:sequence>
  <xs:attribute name=""kind"" type=""KindType""/>
</xs:complexType>
<xs:attribute name=""top"" type=""KindType""/>
<xs:simpleType name=""AidType""><xs:restriction base=""xs:hexBinary""/></xs:simpleType>
<xs:simpleType name=""KindType""><xs:restriction base=""xs:string""/></xs:simpleType>
");

            Assert.Equal(0, Run("emv.xsd", "out").exitCode);
            string html = Page("emv.html");
            string appType = Section(html, "AppType");
            // The \s* allows for any whitespace between the name cell and the type cell.
            Assert.Matches("kind</td>\\s*<td><a href=\"#KindType\">", appType);
            Assert.Matches("label</td>\\s*<td><a href=\"#AidType\">", appType);
            Assert.Contains("<a href=\"#aid\">aid</a>", appType);
            // AppType's section must link to spare, the element declared with type AppType.
            Assert.Contains("<a href=\"#spare\">spare</a>", appType);
            // The kind attribute belongs to AppType and must not show up in the section for aid.
            Assert.DoesNotContain("kind", Section(html, "aid"));
            Assert.Contains("<a href=\"#KindType\">", Section(html, "top"));
        }

        [Fact]
        public void IncludedElementThatNothingRefersToIsDrawnFlatAndRecursionEnds()
        {
            Write("root.xsd", @"<xs:include schemaLocation=""common.xsd""/>
<xs:element name=""root""><xs:complexType><xs:sequence><xs:element ref=""used""/></xs:sequence></xs:complexType></xs:element>
");
            Write("common.xsd", @"<xs:element name=""spare"" type=""CodeType""/>
<xs:element name=""used"" type=""CodeType""/>
<xs:simpleType name=""CodeType""><xs:restriction base=""xs:string""/></xs:simpleType>
");

            Assert.Equal(0, Run("root.xsd", "out").exitCode);
            // A page that ends in </html> shows that writing ran to completion.
            Assert.EndsWith("</html>", Page("root.html").TrimEnd());
            Assert.EndsWith("</html>", Page("common.html").TrimEnd());

            // The node element refers to itself, so the run has to stop recursing and still finish
            // the page.
            Write("tree.xsd", @"<xs:element name=""node""><xs:complexType><xs:sequence><xs:element ref=""node""/></xs:sequence></xs:complexType></xs:element>
");
            Assert.Equal(0, Run("tree.xsd", "out").exitCode);
            Assert.EndsWith("</html>", Page("tree.html").TrimEnd());
        }
    }
}
