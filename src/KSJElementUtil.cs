using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using System.Collections.Generic;

namespace milavan.BIMDesign.Core
{
    /// <summary>
    ///     元素 工具
    /// </summary>
    public class KSJElementUtil
    {
       
        /// <summary>
        ///     绘图元素转为DGN 元素
        /// </summary>
        /// <param name="el"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Element LinerElementToMS(LinearElement el, DgnModel model = null)
        {
            if (el == null)
            {
                return null;
            }
            if (model == null)
            {
                model = GeneralUtil.ActiveModel;
            }
            // Input geometry is in meters; scaling by UORs per meter turns it into model units.
            // For example, 2.5 m at 10000 UORs per meter becomes 25000 UORs.
            double uor = UnitUtil.UORsPerMeter;
            DTransform3d transform = DTransform3d.Scale(uor, uor, uor);
            var cv = el.GetCurveVector();  //cif 
            // The new vector keeps the source boundary type so open paths stay open and closed
            // regions stay closed.
            CurveVector cv1 = CurveVector.Create(cv.GetBoundaryType());
            foreach (CurvePrimitive cp in cv)
            {
                double l;
                cp.Length(out l);
                // Primitives of 0.001 or shorter are dropped, so a path made only of such pieces
                // yields an empty curve vector.
                if (l > 0.001)
                {
                    cv1.Add(cp);
                }
            }
            var ele = DraftingElementSchema.ToElement(model, cv1, null);
            // The scale is applied after the element is built, so the curve data is converted from
            // meters only once. An empty curve vector gives no element, and null is returned.
            if (ele != null)
            {
                ele.ApplyTransform(new TransformInfo(transform));
            }
            return ele;
        }

        /// <summary>
        ///     设置元素的 颜色 线宽 
        ///     线型设置无效
        /// </summary>
        /// <param name="ele"></param>
        public static void SetLineWeightColorStyle(Element ele, int weight, int color, int style)
        {
            if (ele == null)
            {
                return;
            }
            // A copy of the element as it is stored in the model is taken before editing, because
            // ReplaceInModel needs the old version to swap out.
            Element oldEle = Element.GetFromElementRef(ele.GetNativeElementRef());
            KSJ.SDK.MstnNet.KSJElement.FixMissingModelRefElement(ref  ele);
            ElementPropertiesSetter setter = new ElementPropertiesSetter();
            // A negative value for colour, weight or style means that property is left unchanged.
            if (color >= 0)
            {
                setter.SetColor((uint)color);
            }

            if (weight >= 0) setter.SetWeight((uint)weight);

            if(style >= 0) setter.SetLinestyle(style, null);
            setter.Apply(ele);
            // Only elements that already have an id are written back; an element not yet added to
            // a model is changed in memory only.
            if (ele.ElementId > 0)
                ele.ReplaceInModel(oldEle);
        }

        /// <summary>
        ///     设置元素线型
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="style"> 0==自定义线型不用用相对比例因子</param>
        public static void SetLineStyle(Element ele, int style)
        {
            if (ele == null)
            {
                return;
            }
            Element oldEle = Element.GetFromElementRef(ele.GetNativeElementRef());
            KSJ.SDK.MstnNet.KSJElement.FixMissingModelRefElement(ref ele);

            ElementPropertiesSetter setter = new ElementPropertiesSetter();
            setter.SetLinestyle(style, null);
            setter.Apply(ele);
            if (ele.ElementId > 0)
                ele.ReplaceInModel(oldEle);
        }

        public static void SetLevelToElement(LevelHandle level, Element ele)
        {
            if (level == null || ele == null)
            {
                return;
            }

            // The stored version must be read before Apply changes the element.
            Element oldEle = Element.GetFromElementRef(ele.GetNativeElementRef());
  
            ElementPropertiesSetter setter = new ElementPropertiesSetter();
            setter.SetLevel(level.LevelId);
            setter.Apply(ele);
            if (ele.ElementId > 0)
                ele.ReplaceInModel(oldEle);
            // After the level is set, colour, weight and style are copied from the level's
            // by-level values, so this writes the element twice when it is already in a model.
            SetLineWeightColorStyle(ele, (int)level.ByLevelWeight, (int)level.GetByLevelColor().Color, level.GetByLevelLineStyle().Style);
        }


        /// <summary>
        ///    列车管模型创建 , 要求在文件单位下创建元素, 可能 文件单位修改会导致元素显示大小改变
        /// </summary>
        /// <param name="interR"></param>
        /// <param name="outR"></param>
        /// <param name="pts"></param>
        /// <returns></returns>
        public static List<Element> CreatePipe(double interR,double outR,List<DPoint3d> pts)
        {
            // Both circles are centred at the origin with identity rotation; LoftSolidSetions
            // moves the profile to the start of each segment.
            var cir1 = KSJ.SDK.MstnNet.KSJApplication.CreateCircleElement1(DPoint3d.Zero, outR, DMatrix3d.Identity, MsdFillMode.NotFilled);   //外轮廓
            var cir2 = KSJ.SDK.MstnNet.KSJApplication.CreateCircleElement1(DPoint3d.Zero, interR, DMatrix3d.Identity, MsdFillMode.NotFilled);   //内轮廓
            ElementAgenda agenda = new ElementAgenda();  //内轮廓 set_shape ,不考虑innerValue 参数,凸出来,但是结果缺少面
            agenda.Insert(cir2, false);//摄站端 内环忽略
            // The inner circle is added as a hole in the outer one, so the swept profile is a ring
            // of thickness outR minus interR.
            return LoftSolidSetions(new GroupedHoleElement(GeneralUtil.ActiveModel, cir1, agenda), pts);

        }
       

        /// <summary>
        /// The path is cut into segments of about 500 units each, and the profile is swept along
        /// each segment separately. Fewer than two points or a null profile gives an empty list.
        /// </summary>
        public static List<Element> LoftSolidSetions(Element profile,List<DPoint3d> pts)
        {
            List<Element> objects = new List<Element>();

            if (pts.Count >= 2 && profile != null)
            {
                // 超长需要截断传值  step 线长大于500时,区间必须是2个点,  从sta0 --end 剖面放样载剪掉一小截??????
                double sum = 0;
                int count = pts.Count;

                List<int> splitIndexes = new List<int>();
                splitIndexes.Add(0);
                for (int i = 0; i < count - 1; i++)
                {
                    // 计算点与点之间的距离
                    var distance = pts[i].Distance(pts[i + 1]);
                    // 将路线上的总距离都加上这个距离
                    sum = sum + distance;
                    // When the running length reaches 500, the split is set at the end of the
                    // current segment, unless that is the last point, so consecutive pieces share
                    // their boundary points.
                    if (sum >= 500 - 0.001 && i + 1 < count - 1)
                    {
                        splitIndexes.Add(i + 1);
                        sum = 0;
                    }

                }

                // The last point always closes the final segment. Each segment runs from
                // splitIndexes[i] to splitIndexes[i+1] inclusive, so neighbouring segments share
                // one point.
                splitIndexes.Add(count - 1);
                for (int i = 0; i < splitIndexes.Count - 1; i++)
                {
                    var startIndex = splitIndexes[i];
                    var pointCount = splitIndexes[i + 1] - startIndex + 1;
                    var points = pts.GetRange(splitIndexes[i], pointCount);

                     var movedProfile = ElementUtil.Clone(profile, GeneralUtil.ActiveModel);
                    DMatrix3d matrix3D = new DMatrix3d();
                    // The profile is oriented with its normal along the first edge of the segment
                    // and centred on that segment's start point.
                    DMatrix3d.TryOneVector(new DVector3d(pts[startIndex], pts[startIndex + 1]), 2, true, ref matrix3D);
                    var tran = Bentley.GeometryNET.DTransform3d.FromMatrixAndFixedPoint(matrix3D, pts[startIndex]);
                    tran.Translation = pts[startIndex];
                    ElementUtil.Translation(movedProfile, tran);

                    var line = KSJ.SDK.MstnNet.KSJApplication.CreateLineElement1(points);
                    var solid =  KSJ.SDK.MstnNet.KSJApplication.SweepProfileAlongPath3(
                                        movedProfile,  //必须移到区间起点. 后期循环的时候做优化
                                        line );

                    // Segments where the sweep fails are skipped, so the result can have fewer
                    // solids than there are segments.
                    if (solid != null)
                    {
                        objects.Add(solid);
                    }
                }


            }
            return objects;

        }



    }


}
