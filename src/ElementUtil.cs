/*
 * Helpers for MicroStation elements: reading level names and ranges, changing color or level,
 * testing points and intersections on curves, finding an element's origin, and moving, rotating or
 * copying an element. The property setters share one pattern. They take the native element ref
 * first, apply an ElementPropertiesSetter to the in-memory element, and then, only when that ref
 * was non-zero, write the change back with ReplaceInModel against the stored original. Rotate
 * builds a transform and hands it to Translation, which scales the translation part by the active
 * model's UorPerMeter before applying and saving it.
 */
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using KSJ.SDK.PlatformNET.Helper;
using System;
using System.Linq;
using System.Collections.Generic;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    ///     元素 扩展方法
    /// </summary>
    public static class ElementUtil
    {
        #region LevelName

        /// <summary>
        ///     获取图元的图层名称
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string LevelName(Element element)
        {
            // A null element gives an empty name rather than an exception. The same empty result
            // comes back when the level cache or the level cannot be found.
            if (element == null)
            {
                return string.Empty;
            }
            using (ElementPropertiesGetter getter = new ElementPropertiesGetter(element))
            {
                LevelId lId = getter.Level;
                DgnModel model = element.DgnModel;
                // An element with no DgnModel falls back to the active model's level cache to
                // resolve its level id.
                if (model == null)
                {
                    model = Session.Instance.GetActiveDgnModel();//只有3d 可能返回null?
                }
                LevelCache cache = model.GetLevelCache();
                if (cache == null)
                {
                    return string.Empty;
                }
                LevelHandle lh = cache.GetLevel(lId);
                if (lh == null)
                {
                    return string.Empty;
                }
                return lh.Name;
            }
        }

        /// <summary>
        /// 判断图元范围在XY平面上是否包含另一图元的范围
        /// </summary>
        /// <param name="elm1"></param>
        /// <param name="elm2"></param>
        /// <returns></returns>
        public static bool ElementContainsXY(this Element elm1, Element elm2)
        {
            if (elm1 == null || elm2 == null)
            {
                return false;
            }
            DisplayableElement de1 = elm1 as DisplayableElement;
            DisplayableElement de2 = elm2 as DisplayableElement;
            if (de1 == null || de2 == null)
            {
                return false;
            }
            // Both ranges must compute successfully, and a failure of either returns false rather
            // than throwing. Only X and Y are compared, so the two elements may lie at any
            // heights.
            DRange3d dr1, dr2;
            StatusInt ret = de1.CalcElementRange(out dr1);
            if (StatusInt.Success != ret)
            {
                return false;
            }
            ret = de2.CalcElementRange(out dr2);
            if (StatusInt.Success != ret)
            {
                return false;
            }
            return dr1.ContainsXY(dr2);
        }
        #endregion

        #region ElementCopyColor
        //--------------------------图元添加属性------------------------------//
        /// <summary>
        /// 将图元添加与拷贝自身颜色属性1
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="src"></param>
        /// <returns></returns>
        public static bool ElementCopyColor(this Element tag, Element src)
        {
            if ((tag == null) || (src == null))
            {
                return false;
            }
            // The native ref is read before the setter changes the element, so it still points at
            // the stored version that ReplaceInModel overwrites.
            IntPtr ptr = tag.GetNativeElementRef();
            using (ElementPropertiesGetter getter = new ElementPropertiesGetter(src))
            {
                using (ElementPropertiesSetter setter = new ElementPropertiesSetter())
                {
                    setter.SetColor(getter.Color);
                    if (!setter.Apply(tag))
                    {
                        return false;
                    }
                    StatusInt error = StatusInt.Success;
                    // A zero ref means the element is not in a model. The change then stays in
                    // memory, and the method returns true.
                    if (ptr != IntPtr.Zero)
                    {
                        error = tag.ReplaceInModel(Element.GetFromElementRef(ptr));
                    }
                    return (error == StatusInt.Success);
                }
            }
        }
        #endregion

        #region SetElementColor
        /// <summary>
        /// 指定颜色,设置图元属性值2
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="color"></param>
        public static bool SetElementColor(this Element tag, int color = -1)
        {
            if (tag == null)
            {
                return false;
            }
            // The default of -1 falls back to Settings.Color. Any other value is used as given and
            // cast to uint as the color.
            if (color == -1)
            {
                color = Settings.Color;
            }
            IntPtr ptr = tag.GetNativeElementRef();
            using (ElementPropertiesSetter setter = new ElementPropertiesSetter())
            {
                setter.SetColor((uint)color);
                if (!setter.Apply(tag))
                {
                    return false;
                }
                StatusInt error = StatusInt.Success;
                if (ptr != IntPtr.Zero)
                {
                    error = tag.ReplaceInModel(Element.GetFromElementRef(ptr));
                }
                return (error == StatusInt.Success);
            }

        }
        #endregion

        #region SetElementLevelId
        /// <summary>
        /// 设置图元的图层属性3
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="levelId"></param>
        /// <returns></returns>
        public static bool SetElementLevelId(this Element tag, LevelId levelId)
        {
            if (tag == null)
            {
                return false;
            }
            // Returns false as soon as Apply fails, before anything is written back to the model.
            IntPtr ptr = tag.GetNativeElementRef();
            using (ElementPropertiesSetter setter = new ElementPropertiesSetter())
            {
                setter.SetLevel(levelId);
                if (!setter.Apply(tag))
                {
                    return false;
                }
                StatusInt error = StatusInt.Success;
                if (ptr != IntPtr.Zero)
                {
                    error = tag.ReplaceInModel(Element.GetFromElementRef(ptr));
                }
                return (error == StatusInt.Success);
            }
        }

        #endregion

        #region 点直线关系
        public static bool PointOnElement(this Element element, DPoint3d point)
        {
            // The projection tolerance is derived from UorPerMeter. With 10000 UORs per meter it
            // is 1 / (1000 × 10000) = 0.0000001. The point counts as on the element when the
            // perpendicular offset is zero within 0.001.
            double uor = Session.Instance.GetActiveDgnModel().GetModelInfo().UorPerMeter;
            double tolerance = 1 / (1000 * uor);
            // An element that yields no curve vector gives false.
            var cv = Bentley.DgnPlatformNET.Elements.CurvePathQuery.ElementToCurveVector(element);
            if(cv == null)
            {
                return false;
            }

            var offset = LinearElement.CreateFromCurveVector(cv, false).ProjectPointOnPerpendicular(point, tolerance).Offset;
            return KSJMathHelper.DoubleIsZero(offset,0.001);
        }


        /// <summary>
        /// 两个元素相交.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool InstrectElement(this Element src,Element tag)
        {
            // Both elements are turned into curve vectors and then linear elements, and if either
            // has no curve vector the answer is false. Any non-empty intersection result counts as
            // true.
            var cv = Bentley.DgnPlatformNET.Elements.CurvePathQuery.ElementToCurveVector(src);   //三维线段不能填充区域
            if (cv == null)
            {
                return false;
            }

           var linear1= LinearElement.CreateFromCurveVector(cv, false);
            var cv1 = Bentley.DgnPlatformNET.Elements.CurvePathQuery.ElementToCurveVector(tag);  
            if (cv1 == null)
            {
                return false;
            }
            var linear2 = LinearElement.CreateFromCurveVector(cv1, false);

            return linear1.Intersect(linear2).Count > 0;
        }

        /// <summary>
        /// 求两个线的交点
        /// </summary>
        /// <param name="src"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static List<DPoint3d> InstrectPlanElement(this Element src, Element tag)
        {
            List<DPoint3d> points = new List<DPoint3d>();
            var cv = Bentley.DgnPlatformNET.Elements.CurvePathQuery.ElementToCurveVector(src);   //三维线段不能填充区域
            if (cv == null)
            {
                return points;
            }

            var linear1 = LinearElement.CreateFromCurveVector(cv, false);
            var cv1 = Bentley.DgnPlatformNET.Elements.CurvePathQuery.ElementToCurveVector(tag);
            if (cv1 == null)
            {
                return points;
            }
            var linear2 = LinearElement.CreateFromCurveVector(cv1, false);
            // The returned points are the vertices of the intersection. The list is empty when
            // either element has no curve vector or when the curves do not meet.
            points = linear1.Intersect(linear2).GetVertices().ToList();
            return points;
        }
        #endregion


        /// <summary>
        /// 获取图元的变换原点
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static DPoint3d GetTransformOrigin(this Element element)
        {
            DPoint3d org = DPoint3d.Zero;
            if (element == null)
            {
                return org;
            }
            // Cells take their origin from KSJCell.GetCellOrigin, and other displayable elements
            // use their own transform origin. A null or non-displayable element gives
            // DPoint3d.Zero.
            var h = Bentley.DgnPlatformNET.Elements.CellQuery.GetAsCellQuery(element);
            if (h != null)
            {
                KSJ.SDK.MstnNet.KSJCell.GetCellOrigin(element, ref org);
            }
            else
            {
                DisplayableElement de = element as DisplayableElement;
                if (de == null)
                {
                    return org;
                }
                de.GetTransformOrigin(out org);
            }
            return org;
        }

        /// <summary>
        /// 生成描述XY向量的元素--默认层使用图层0级
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static ShapeElement CreateShapeElementXY(DRange3d range)
        {
            // The corners run low-low, low-high, high-high, high-low, tracing the range's outline
            // in XY. FromXY sets Z to zero, so the shape lies at zero height whatever the range's
            // Z. The shape is built for the active model with no template element.
            List<DPoint3d> pts = new List<DPoint3d>();
            pts.Add(DPoint3d.FromXY(range.Low.X, range.Low.Y));
            pts.Add(DPoint3d.FromXY(range.Low.X, range.High.Y));
            pts.Add(DPoint3d.FromXY(range.High.X, range.High.Y));
            pts.Add(DPoint3d.FromXY(range.High.X, range.Low.Y));
            return new ShapeElement(Session.Instance.GetActiveDgnModel(), null, pts.ToArray());
        }

        /// <summary>
        /// 绕自己的轴心点旋转指定角度
        /// </summary>
        /// <param name="el"></param>
        /// <param name="angle"></param>
        public static void Rotate(Element el, int axisNo, DPoint3d pivot, double angle)
        {
            if ((el == null) || !el.IsValid)
            {
                return;
            }
            // angle is read as radians, and axisNo selects the rotation axis. Because Translation
            // scales the translation derived from the fixed point by UorPerMeter, pivot is in
            // effect taken in meters.
            Angle a = Angle.FromRadians(angle);
            DTransform3d newT = DTransform3d.FromMatrixAndFixedPoint(DMatrix3d.Rotation(axisNo, a), pivot);
            Translation(el, newT);

        }

        /// <summary>
        /// 复制图元: an unpersisted copy of the element, with its geometry and symbology, for the model
        /// </summary>
        /// <param name="el"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Element Clone(Element el, DgnModel model)
        {
            if (el == null)
            {
                return null;
            }
            // Returns null for null input, and otherwise the copy that Element.Clone makes for the
            // given model.
            return el.Clone(model);
        }

        /// <summary>
        /// 移动图元位置
        /// </summary>
        /// <param name="el"></param>
        /// <param name="tran"></param>
        public static void Translation(Element el, DTransform3d tran)
        {
           
            if ((el != null) && el.IsValid)
            {
                var idgnModel = Session.Instance.GetActiveDgnModel();
                double uor = idgnModel.GetModelInfo().UorPerMeter;
                // Only the translation part is scaled, so callers give offsets in meters while the
                // matrix stays as passed. For example, a 2 m X offset in a model with 10000 UORs
                // per meter moves the element 20000 UORs.
                tran.Translation = tran.Translation * uor;
                // The stored original is fetched before ApplyTransform, so ReplaceInModel still
                // has the old version to overwrite. For an element not in a model this is null,
                // and the element is changed only in memory.
                Element oldEl = Element.GetFromElementRef(el.GetNativeElementRef());
                TransformInfo transform = new TransformInfo(tran);
                el.ApplyTransform(transform);
                if (oldEl != null)
                {
                    try
                    {
                        // Exceptions from the write-back are caught and dropped, so the method
                        // returns normally whatever ReplaceInModel does.
                        el.ReplaceInModel(oldEl);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
