/*
 * Shared enums for the design domain: a bit-flag set of engineering disciplines, plus folder, file
 * and rail-point categories. Each enum member carries a Description attribute with its display
 * text. PreStationPackage combines Subgrade, Bridge, Tunnel, TunnelCavern, Track, Sleeper and
 * Daocha into 0x40FC (0xFC plus 0x4000), leaving out Route and the electrical, signal and
 * communication disciplines.
 */
using System;
using System.ComponentModel;

namespace milavan.BIMDesign.Core
{
    public class EBDEnum
    {
        /// <summary>
        /// 专业类型
        /// </summary>
        [Flags]
        public enum CivilTypes : uint
        {
            //0000,0000
            [Description("空")]
            None = 0x0000,
            /// <summary>
            /// Each discipline is a single bit, so values combine with | and are tested with &amp;.
            /// Bit 0x0001 is not assigned.
            /// </summary>
            [Description("线路")]
            Route = 0x0002,
            [Description("路基")]
            Subgrade = 0x0004,
            [Description("桥梁")]
            Bridge = 0x0008,
            [Description("隧道")]
            Tunnel = 0x0010,
            [Description("隧道洞室")]
            TunnelCavern = 0x0020,
            [Description("轨道")]
            Track = 0x0040,
            [Description("轨枕")]
            Sleeper = 0x0080,
            [Description("接触网")]
            OverheadContactLine = 0x0100,
            [Description("变电系统")]
            SubstationSystem = 0x0200,
            [Description("电力系统")]
            ElectricSystem = 0x0400,
            [Description("信号")]
            Signal = 0x0800,
            [Description("通信")]
            Communication = 0x1000,
            [Description("变电标准所")]
            StandardInstitute = 0x2000,
            [Description("股道")]
            Daocha = 0x4000,
        }

        /// <summary>
        /// 站前包含专业
        /// </summary>
        public const CivilTypes PreStationPackage = CivilTypes.Subgrade
            | CivilTypes.Bridge
            | CivilTypes.Tunnel
            | CivilTypes.TunnelCavern
            | CivilTypes.Track
            | CivilTypes.Sleeper
            | CivilTypes.Daocha;


        public enum FolderTypes
        {
            [Description("自定义")]
            Custom = 0,
            [Description("继承")]
            Inherited = 1,
            [Description("总装")]
            Package = 2,
        }
        public enum FileTypes
        {
            /// <summary>
            /// Custom is -1 here but 0 in FolderTypes, so numeric values of the two enums do not
            /// line up.
            /// </summary>
            [Description("自定义")]
            Custom = -1,
            [Description("继承")]
            Inherited = 0,
            [Description("土木")]
            Civil = 1,
            [Description("站前专业总装")]
            PSPackage = 2,
            [Description("变电专业总装")]
            SSSPackage = 3,

        }
        /// <summary>
        /// 站前铁路点类型
        /// </summary>
        public enum RailPointTypes
        {
            [Description("区间")]
            Section = 0,
            [Description("车站")]
            Station = 1,
            [Description("所亭")]
            pavilion = 2,
        }
    }
}
