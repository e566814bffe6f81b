/*
 * Holds shared string constants: section names for building data, keys for element properties, and
 * section names for pipeline facilities.
 */
namespace milavan.BIMDesign.Core
{
    /// <summary>
    /// 说明：此类用来存储定制插件中用到的一些常量，定制插件都须引用，以保证使用到的数据定义的统一性
    /// </summary>
    public class MLTConst
    {
        #region 控制室建筑物专门用到的常量
        /// <summary>
        /// 建筑物section，此章节用来存储和某一个建筑物的所有基本属性，如：轮廓信息、楼层信息、结构类型等
        /// </summary>
        public const string BUILDING_GRAPHIC_SECTION = "建筑轮廓";
        /// <summary>
        /// Sibling sections to BUILDING_GRAPHIC_SECTION for structure type, ground elevation and
        /// floor count.
        /// </summary>
        public const string BUILDING_TYPE_SECTION = "结构类型";
        public const string BUILDING_ELEVATION_SECTION = "地面高程";
        public const string BUILDING_FLOORCOUNT_SECTION = "楼层数";
        #endregion


        /// <summary>
        /// 元素键值
        /// </summary>
        public const string ELEMENT_LEVELNAME_KEY   = "L_元素图层";
        public const string ELEMENT_TYPE_KEY        = "E_元素类型";
        public const string ELEMENT_COLOR_KEY       = "#元素颜色";

        /// <summary>
        /// 管线设施
        /// </summary>
        public const string PIPELINE_LINE_SECTION = "管线";
        public const string PIPELINE_WELL_SECTION = "井";
        public const string PIPELINE_FLAG_SECTION = "插旗";

        /// <summary>
        /// The class holds only constants, and this constructor does nothing.
        /// </summary>
        public MLTConst()
        {
        }
    }
}
