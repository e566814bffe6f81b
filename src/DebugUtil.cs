using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace milavan.BIMDesign.Core
{
    public static class DebugUtil
    {
        /// <summary>
        /// Adds a copy of the element to the active model, scaled by scale, in colour color (-1: the
        /// active colour).
        /// </summary>
        public static void DebugShowElement(Element srcElement, int color = -1, double scale = 1000)
        {
            Element copy = ElementUtil.Clone(srcElement, GeneralUtil.ActiveModel);
            if (copy == null)
            {
                return;
            }
            copy.ApplyTransform(new TransformInfo(DTransform3d.Scale(scale, scale, scale)));
            copy.SetElementColor(color);
            copy.AddToModel();
        }
    }
}
