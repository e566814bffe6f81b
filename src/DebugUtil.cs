using Bentley.DgnPlatformNET.Elements;

namespace milavan.BIMDesign.Core
{
    public static class DebugUtil
    {
        /// <summary>
        /// The body is empty, so a call has no effect.
        /// </summary>
        public static void DebugShowElement(Element srcElement, int color = -1, double scale = 1000)
        {
        }
    }
}
