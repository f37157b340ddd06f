/*
 * Tests operateXML against files written into a fresh temporary directory that is created in the
 * constructor and removed in Dispose, so each test instance starts empty. Calls that may report
 * problems with a message box run inside Boxes, which closes open forms and returns their
 * captions. Tests can then assert how many boxes appeared, or that none did. Describe flattens a
 * read result into one string so a whole list compares in a single assert. Parallel runs are
 * disabled because Boxes closes every open form in the process and would close boxes belonging to
 * another test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BaseModule;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BaseModule.Tests
{
    public class OperateXmlTests : IDisposable
    {
        /// <summary>
        /// BoltList and PlateList carry attributes and WasherList has none. Each Field maps a Name
        /// to a PDMName and a CADName that the read tests expect to see on the loaded fields.
        /// </summary>
        const string Template =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<root>
  <BoltList Standard=""GB/T 5782"">
    <Field Name=""Length"" PDMName=""BoltLength"" CADName=""L"" />
    <Field Name=""Diameter"" PDMName=""BoltDiameter"" CADName=""D"" />
  </BoltList>
  <WasherList>
    <Field Name=""Thickness"" PDMName=""WasherThickness"" CADName=""T"" />
  </WasherList>
  <PlateList Material=""Q235"">
    <Field Name=""Width"" PDMName=""PlateWidth"" CADName=""W"" />
  </PlateList>
</root>";

        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens, making a unique directory name for each
        /// test instance.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly operateXML op = new operateXML();

        public OperateXmlTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string Write(string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Runs the call while a timer closes every message box it opens; returns the captions of
        /// the boxes that were closed.
        /// </summary>
        static List<string> Boxes(Action call)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks through the calling thread's message loop. Its 200 ms
            // tick can therefore run only while call is pumping messages, for example inside a
            // modal dialog.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // The open forms are copied to a list first because closing a form changes
                    // Application.OpenForms during enumeration.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        captions.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                call();
            }
            return captions;
        }

        /// <summary>
        /// Builds a component with exactly one unit made of the given fields.
        /// </summary>
        static InfoFileModule Component(string name, Dictionary<string, string> attributes, params ConfigSection[] fields)
        {
            return new InfoFileModule
            {
                ConfigName = name,
                ConfigAttribute = attributes,
                ModuleList = new List<List<ConfigSection>> { fields.ToList() }
            };
        }

        /// <summary>
        /// Components are joined by " | ", units by ";" and fields by ",", each as
        /// xmlName/PDMName/CADName=ConfigValue. For example, "BoltList Standard=GB/T
        /// 5782:Length/BoltLength/L=40".
        /// </summary>
        static string Describe(List<InfoFileModule> list)
        {
            return string.Join(" | ", list.Select(c =>
                c.ConfigName + string.Concat(c.ConfigAttribute.Select(a => " " + a.Key + "=" + a.Value)) + ":" +
                string.Join(";", c.ModuleList.Select(u => string.Join(",", u.Select(f =>
                    f.xmlName + "/" + f.PDMName + "/" + f.CADName + "=" + f.ConfigValue))))));
        }

        [Fact]
        public void CreateXmlWritesComponentsUnitsAndNonNullFields()
        {
            // The expected output names each unit element Bolt, the component name without its
            // trailing List. It has no Diameter attribute because that field's value is null,
            // while the second unit still appears as Length="".
            var bolt = Component("BoltList", new Dictionary<string, string> { { "Standard", "GB/T 5782" } },
                new ConfigSection("Length", null, null, "40"), new ConfigSection("Diameter", null, null, null));
            bolt.ModuleList.Add(new List<ConfigSection> { new ConfigSection { xmlName = "Length" } });
            var path = Path.Combine(dir, "data.xml");
            bool saved = false;

            Assert.Empty(Boxes(() => saved = op.CreateXML(new List<InfoFileModule> { bolt }, path)));

            Assert.True(saved);
            Assert.Equal("<root><BoltList Standard=\"GB/T 5782\"><Bolt Length=\"40\" /><Bolt Length=\"\" /></BoltList></root>",
                XDocument.Load(path).Root.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void CreateXmlReportsANameTooShortForUnits()
        {
            bool saved = true;
            // "Bol" is shorter than the List suffix that unit names are cut from, so the save is
            // expected to fail with exactly one box.
            var boxes = Boxes(() => saved = op.CreateXML(
                new List<InfoFileModule> { Component("Bol", null, new ConfigSection()) }, Path.Combine(dir, "data.xml")));

            Assert.False(saved);
            Assert.Single(boxes);
        }

        [Fact]
        public void GetModleFileNameFindsTheTemplateInBaseInfo()
        {
            // The first Base has no ModelFilePath, so the expected result shows the lookup moves
            // on to a later unit that has one.
            var path = Write("data.xml", "<root><BaseInfo><Base /><Base ModelFilePath=\"t.xml\" /></BaseInfo></root>");
            Assert.Equal("t.xml", op.GetModleFileName(path));
        }

        [Fact]
        public void GetModleFileNameIsEmptyWithoutATemplate()
        {
            // These calls run outside Boxes, where a modal box would block the test. They are
            // therefore expected to return "" without showing one: one for a missing file and one
            // for a BaseInfo without ModelFilePath.
            Assert.Equal("", op.GetModleFileName(Path.Combine(dir, "missing.xml")));
            Assert.Equal("", op.GetModleFileName(Write("data.xml", "<root><BaseInfo><Base /></BaseInfo></root>")));

            string name = null;
            // A file with no BaseInfo component is expected to give "" and exactly one box.
            var boxes = Boxes(() => name = op.GetModleFileName(Write("other.xml", "<root><BoltList /></root>")));
            Assert.Equal("", name);
            Assert.Single(boxes);
        }

        [Fact]
        public void ReadXmlNamesEveryFieldFromTheTemplate()
        {
            var template = Write("template.xml", Template);
            var path = Path.Combine(dir, "data.xml");
            // Extra is not in the template, so its PDMName and CADName are expected to fall back
            // to its xmlName. PlateList is saved without Material and expected back without it,
            // showing that attributes come from the data file and not the template.
            var list = new List<InfoFileModule>
            {
                Component("BaseInfo", null, new ConfigSection("ModelFilePath", null, null, template)),
                Component("BoltList", new Dictionary<string, string> { { "Standard", "GB/T 5782" } },
                    new ConfigSection("Length", null, null, "40"), new ConfigSection("Extra", null, null, "x")),
                Component("WasherList", null, new ConfigSection("Thickness", null, null, "2")),
                Component("PlateList", null, new ConfigSection("Width", null, null, "100")),
            };
            List<InfoFileModule> read = null;

            // The whole round trip of save then read is expected to show no box.
            Assert.Empty(Boxes(() => { op.CreateXML(list, path); read = op.ReadXML(path); }));

            Assert.Equal("BaseInfo:ModelFilePath/ModelFilePath/ModelFilePath=" + template
                + " | BoltList Standard=GB/T 5782:Length/BoltLength/L=40,Extra/Extra/Extra=x"
                + " | WasherList:Thickness/WasherThickness/T=2"
                + " | PlateList:Width/PlateWidth/W=100", Describe(read));
        }

        [Fact]
        public void ReadXmlReportsAMissingTemplate()
        {
            // BaseInfo has no ModelFilePath, so the template cannot be found. The expected result
            // is one box with this caption and an empty list, not the BoltList data.
            var path = Write("data.xml", "<root><BaseInfo><Base /></BaseInfo><BoltList><Bolt Length=\"40\" /></BoltList></root>");
            List<InfoFileModule> read = null;

            Assert.Equal(new[] { "提示" }, Boxes(() => read = op.ReadXML(path)));
            Assert.Empty(read);
        }

        [Fact]
        public void TemplateReadersGiveEveryComponentWithOneUnitOfFields()
        {
            var template = Write("template.xml", Template);
            // Template readers leave every value empty. Both readers must produce exactly the same
            // components, attributes and name mappings.
            const string expected = "BoltList Standard=GB/T 5782:Length/BoltLength/L=,Diameter/BoltDiameter/D="
                + " | WasherList:Thickness/WasherThickness/T="
                + " | PlateList Material=Q235:Width/PlateWidth/W=";
            List<InfoFileModule> first = null, second = null;

            Assert.Empty(Boxes(() => { first = op.GetListInfoFileModule(template); second = op.ReadXML2(template); }));

            Assert.Equal(expected, Describe(first));
            Assert.Equal(expected, Describe(second));
        }

        [Fact]
        public void TemplateReadersReportABadPath()
        {
            List<InfoFileModule> first = null, second = null;

            // A missing file is expected to give one box and an empty list. An empty path to
            // ReadXML2 is expected to give one box with the caption literal.
            Assert.Single(Boxes(() => first = op.GetListInfoFileModule(Path.Combine(dir, "missing.xml"))));
            Assert.Equal(new[] { "提示" }, Boxes(() => second = op.ReadXML2("")));
            Assert.Empty(first);
            Assert.Empty(second);
        }

        [Fact]
        public void ReadAcdIntegrateVerInfoTablesEveryBlockChild()
        {
            // Each Attr child maps its name to its value. The block element names Bolt and Plate
            // are not keys, so two blocks give three entries.
            var path = Write("blocks.xml",
                "<root><Bolt><Attr name=\"BoltLength\" value=\"L1\" /><Attr name=\"BoltDiameter\" value=\"D1\" /></Bolt>"
                + "<Plate><Attr name=\"PlateWidth\" value=\"W1\" /></Plate></root>");
            System.Collections.Hashtable table = null;

            Assert.Empty(Boxes(() => table = op.ReadAcdIntegrateVerInfo(path)));

            Assert.Equal(3, table.Count);
            Assert.Equal("L1", table["BoltLength"]);
            Assert.Equal("D1", table["BoltDiameter"]);
            Assert.Equal("W1", table["PlateWidth"]);
        }

        [Fact]
        public void ReadAcdIntegrateVerInfoReportsAnEmptyPathOrARepeatedName()
        {
            // Name A appears under both Bolt and Nut.
            var path = Write("blocks.xml", "<root><Bolt><Attr name=\"A\" value=\"1\" /></Bolt><Nut><Attr name=\"A\" value=\"2\" /></Nut></root>");
            System.Collections.Hashtable empty = null, repeated = null;

            Assert.Equal(new[] { "提示" }, Boxes(() => empty = op.ReadAcdIntegrateVerInfo("")));
            // The repeated name is expected to give one box and an empty table, not a table
            // holding the first A.
            Assert.Single(Boxes(() => repeated = op.ReadAcdIntegrateVerInfo(path)));
            Assert.Empty(empty);
            Assert.Empty(repeated);
        }
    }
}
