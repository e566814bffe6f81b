/*
 * Tests the DGN file helpers on files written as plain text lines, where "model" lines name models
 * and "attach" lines name referenced files by paths relative to the attaching file. The opener
 * wraps one file, reports whether it loaded, lists its models and must be disposed, after which
 * the file has no models left. Saving a copy and walking references across several levels are
 * checked on the same kind of file.
 */
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using Xunit;

namespace Core.Tests
{
    public class FileTests
    {
        private static string Write(string folder, string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            // Creates any subfolder in the name, such as "sub" for the nested references.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void OpenedFileGivesItsModelsByIndexAndName()
        {
            // The blank line between the two model lines adds no model.
            string path = Write(Directory.CreateTempSubdirectory().FullName, "a.dgn", "model Design", "", "model Sheet 1");
            DgnFileUtil.KSJUOpenDgnFile open = new DgnFileUtil.KSJUOpenDgnFile(path);
            using (open)
            {
                Assert.True(open.IsValid);
                Assert.Equal(new[] { "Design", "Sheet 1" }, open.GetModels().Select(m => m.ModelName));
                Assert.Equal("Sheet 1", open.GetModelByName("Sheet 1").ModelName);
                // A null name gives the first model.
                Assert.Equal("Design", open.GetModelByName(null).ModelName);
                Assert.Null(open.GetModelByName("Plan"));
            }
            // After disposal the file has been closed, so asking it for its models yields none.
            Assert.Empty(DgnFileUtil.GetFileAllModel(open.DgnFile));
        }

        [Fact]
        public void MissingOrForeignFileIsNotValid()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // One path points to no file and the other file holds a "layer" line; both must open
            // as invalid with no models.
            foreach (string path in new[] { Path.Combine(folder, "none.dgn"), Write(folder, "b.dgn", "model A", "layer 3") })
            {
                using (DgnFileUtil.KSJUOpenDgnFile open = new DgnFileUtil.KSJUOpenDgnFile(path))
                {
                    Assert.False(open.IsValid);
                    Assert.Empty(open.GetModels());
                    Assert.Null(open.GetModelByName("A"));
                }
            }
        }

        [Fact]
        public void SaveAsWritesACopyThatOpensTheSame()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string copy = Path.Combine(folder, "copy.dgn");
            using (DgnFileUtil.KSJUOpenDgnFile open = new DgnFileUtil.KSJUOpenDgnFile(Write(folder, "a.dgn", "model A", "attach b.dgn", "model B")))
            {
                Assert.True(DgnFileUtil.SaveAs(open.DgnFile, copy));
                // Saving into a folder that does not exist fails instead of creating it.
                Assert.False(DgnFileUtil.SaveAs(open.DgnFile, Path.Combine(folder, "no", "copy.dgn")));
            }
            Assert.Equal(new[] { "model A", "attach b.dgn", "model B" }, File.ReadAllLines(copy));
        }

        [Fact]
        public void ReferencedFilesAreListedOnceEachAtEveryDepth()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // a attaches itself, a missing file, and c again from a second model, so the walk must
            // skip the root, missing files and repeats.
            string a = Write(folder, "a.dgn", "model A", "attach a.dgn", "attach b.dgn", "model A2", "attach sub/c.dgn", "attach missing.dgn");
            Write(folder, "b.dgn", "model B", "attach sub/c.dgn");
            string c = Write(folder, "sub/c.dgn", "model C", "attach d.dgn");
            // d sits in sub, so "../b.dgn" resolves to the top folder's b, already listed, and
            // "../a.dgn" leads back to the root.
            string d = Write(folder, "sub/d.dgn", "model D", "attach ../b.dgn", "attach ../a.dgn");
            using (DgnFileUtil.KSJUOpenDgnFile open = new DgnFileUtil.KSJUOpenDgnFile(a))
            {
                // Expected order is b, then c, then d, each once, as first reached.
                Assert.Equal(new[] { Path.Combine(folder, "b.dgn"), c, d }, DgnFileUtil.GetAllRefDgnFile(open.DgnFile).Select(f => f.GetFileName()));
            }
        }

        [Fact]
        public void SessionGivesTheActiveFileModelAndPath()
        {
            // Relies on a running session; the active file, model and path must agree across the
            // session, the helpers and the COM application.
            Assert.Same(Session.Instance.GetActiveDgnFile(), GeneralUtil.ActiveFile);
            Assert.Contains(GeneralUtil.ActiveModel, DgnFileUtil.GetFileAllModel(GeneralUtil.ActiveFile));
            Assert.Equal(GeneralUtil.ActiveFile.GetFileName(), GeneralUtil.CurrentDgnPath());
            Assert.Equal(GeneralUtil.CurrentDgnPath(), GeneralUtil.ComApp.ActiveDesignFile.FullName);
        }
    }
}
