// Stand-in for the CAD host's session API (Bentley.MstnPlatformNET, its InteropServices, and the
// COM object model Bentley.Interop.MicroStationDGN). Not the host's code: the session holds one
// untitled in-memory design file with one model, and the active settings.
using System.IO;
using Bentley.DgnPlatformNET;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET;

namespace Bentley.MstnPlatformNET
{
    public class Session
    {
        private static readonly Session instance = new Session();
        private readonly DgnFile file = new DgnFile(Path.GetFullPath("Untitled.dgn"), "Default");

        public static Session Instance { get { return instance; } }

        public DgnFile GetActiveDgnFile() { return file; }

        public DgnModel GetActiveDgnModel()
        {
            StatusInt status;
            return file.LoadRootModelById(out status, file.DefaultModelId);
        }
    }

    /// <summary>The active settings that new or edited elements can take.</summary>
    public static class Settings
    {
        public static int Color { get; set; }

        public static LevelId ActiveLevelId { get; set; }
    }
}

namespace Bentley.MstnPlatformNET.InteropServices
{
    public static class Utilities
    {
        public static Application ComApp { get { return new Application(); } }
    }
}

namespace Bentley.Interop.MicroStationDGN
{
    public class Application
    {
        public DesignFile ActiveDesignFile { get { return new DesignFile(Session.Instance.GetActiveDgnFile().GetFileName()); } }
    }

    public class DesignFile
    {
        internal DesignFile(string fullName) { FullName = fullName; }

        public string FullName { get; private set; }
    }
}
