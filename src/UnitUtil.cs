using Bentley.MstnPlatformNET;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    ///     单位 换算
    /// </summary>
    public static class UnitUtil
    {
        /// <summary>
        /// The active model's UORs per meter.
        /// </summary>
        public static double UORsPerMeter
        {
            get
            {
                return Session.Instance.GetActiveDgnModel().GetModelInfo().UorPerMeter;
            }
        }
    }
}
