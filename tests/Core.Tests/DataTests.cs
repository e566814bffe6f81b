/*
 * Checks the core library's division records, XML helpers, INI list reader and install paths,
 * using temporary files for the INI data. Divisions must sort by start distance and keep their
 * name and combined civil type flags through serialization. Bad XML is expected to give null
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using KSJ.SDK.PlatformNET.Extension;
using milavan.BIMDesign.Core;
using Xunit;

namespace Core.Tests
{
    public class DataTests
    {
        [Fact]
        public void DivisionsSortByStartAndSurviveAnXmlRoundTrip()
        {
            List<DivisionData> divisions = new List<DivisionData> { new DivisionData(300, 400), new DivisionData(100, 200) { Name = "B1", Civiltype = EBDEnum.CivilTypes.Bridge | EBDEnum.CivilTypes.Track } };
            // Sorting uses the start distance, so the 100-200 division moves ahead of 300-400.
            divisions.Sort();
            Assert.Equal(new[] { 100.0, 300.0 }, divisions.ConvertAll(d => d.StartDis));

            List<DivisionData> back = DivisionData.Deserialize<List<DivisionData>>(DivisionData.Serializer<List<DivisionData>>(divisions));
            Assert.Equal(new[] { 200.0, 400.0 }, back.ConvertAll(d => d.EndDis));
            Assert.Equal("B1", back[0].Name);
            // Civiltype holds combined flags, and both bits must survive the round trip.
            Assert.Equal(EBDEnum.CivilTypes.Bridge | EBDEnum.CivilTypes.Track, back[0].Civiltype);
        }

        [Fact]
        public void XmlRulesForBadInputAndUnnamedTables()
        {
            // Truncated or empty XML is expected to give null.
            Assert.Null(DivisionData.Deserialize<List<DivisionData>>("<ArrayOfDivisionData><Div"));
            Assert.Null(DivisionData.Deserialize<List<DivisionData>>(""));
            DataTable table = new DataTable();
            // Serializing an unnamed table gives the table itself the name table, and that name
            // appears in the XML.
            Assert.Contains("table", DivisionData.Serializer<DataTable>(table));
            Assert.Equal("table", table.TableName);
        }

        [Fact]
        public void IniListsSplitOnBothSemicolonsAndSkipNonNumbers()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lists.ini");
            // The lists mix the ASCII semicolon with the full-width one and include an empty entry
            // between two semicolons.
            File.WriteAllLines(path, new[] { "[Lists]", "names=a;b；c;;d", "numbers=1；x;3", "none=" });
            KSJIniFile ini = new KSJIniFile(path);
            List<string> names = new List<string> { "first" };
            // Values are appended after the list's existing items, and empty entries are dropped.
            Assert.True(IniFileUtil.ReadValues(ini, "Lists", "names", ref names));
            Assert.Equal(new[] { "first", "a", "b", "c", "d" }, names);
            List<int> numbers = new List<int>();
            // For an int list, a non-number such as x is skipped rather than failing the read.
            Assert.True(IniFileUtil.ReadValues(ini, "Lists", "numbers", ref numbers));
            Assert.Equal(new[] { 1, 3 }, numbers);

            // An empty value, a missing key, an empty section or a null file each return false and
            // leave the list unchanged, so names still holds five items.
            Assert.False(IniFileUtil.ReadValues(ini, "Lists", "none", ref names));
            Assert.False(IniFileUtil.ReadValues(ini, "Lists", "missing", ref numbers));
            Assert.False(IniFileUtil.ReadValues(ini, "", "names", ref names));
            Assert.False(IniFileUtil.ReadValues(null, "Lists", "names", ref names));
            Assert.Equal(5, names.Count);
        }

        [Fact]
        public void InstallAndDataPathsSitBesideTheAssemblyAndUnderProgramData()
        {
            EBDSystem system = EBDSystem.Instance;
            Assert.Same(system, EBDSystem.Instance);
            // EBDSystem is one shared instance. Install files sit beside the assembly, and data
            // files sit under the common application data folder.
            Assert.Equal(Path.GetDirectoryName(typeof(EBDSystem).Assembly.Location), system.InstallPath);
            Assert.Equal(Path.Combine(system.InstallPath, "milavanBIMDesignCommand.dgnlib"), system.EBDCommandFile);
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "milavan", "milavanBIMDesign");
            Assert.Equal(Path.Combine(data, "Seed", "Seed3D_OpenRail.dgn"), system.OpenRailThreeDSeedFile);
            Assert.Equal(Path.Combine(data, "Templates", "Civil CSDRailTemplates Metric.itl"), system.ITLTempalteFile);
        }
    }
}
