/*
 * Builds line, ellipse and complex-shape elements in a given model or, when none is given, the
 * active model. Line and ellipse inputs are in meters and are multiplied by UnitUtil.UORsPerMeter
 * before the geometry is made. The complex shape takes already built elements as they are. The
 * elements are only constructed here and are not added to the model.
 */
using System.Collections.Generic;
using Bentley.GeometryNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.DgnPlatformNET;

namespace milavan.BIMDesign.Core
{
    public class KSJTwoDElementUtil
    {

        /// <summary>
        ///     画一条线段
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Element CreateLineElement2(DPoint3d startPoint, DPoint3d endPoint, DgnModel model = null)
        {
            if (model == null)
            {
                model = GeneralUtil.ActiveModel;
            }
            // Both endpoints are scaled from meters. For example, with 10000 UORs per meter the
            // point (1, 2, 0) becomes (10000, 20000, 0).
            DSegment3d segment = new DSegment3d(UnitUtil.UORsPerMeter * startPoint, UnitUtil.UORsPerMeter * endPoint);
            return new LineElement(model, null, segment);
        }

        /// <summary>
        ///     画椭圆或圆[圆是短长轴相等的椭圆]
        /// </summary>
        /// <param name="Origin">圆心</param>
        /// <param name="PrimaryRadius">长轴的半径</param>
        /// <param name="SecondaryRadius">短轴的半径</param>
        /// <param name="Rotation">椭圆方向</param>
        /// <param name="FillMode">填充状态</param>
        /// <param name="model">默认选用 ActiveModel</param>
        /// <returns></returns>
        public static Element CreateArcElement1(DPoint3d Origin, double PrimaryRadius, double SecondaryRadius, DMatrix3d Rotation, MsdFillMode FillMode, DgnModel model = null)
        {
            if (model == null)
            {
                model = GeneralUtil.ActiveModel;
            }
            // Starts from the unit circle and overwrites its center and both axis vectors, so only
            // its full sweep is kept and the ellipse is always closed.
            var arc = DEllipse3d.UnitCircle;
            arc.Center = Origin * UnitUtil.UORsPerMeter ;
            // The primary radius lies along the first axis and the secondary along the second, both
            // turned by Rotation.
            arc.Vector0 = Rotation * new DVector3d(PrimaryRadius * UnitUtil.UORsPerMeter, 0, 0);
            arc.Vector90 = Rotation * new DVector3d(0, SecondaryRadius * UnitUtil.UORsPerMeter, 0);
            EllipseElement ec = new EllipseElement(model, null, arc);
            if (FillMode == MsdFillMode.Filled)
            {
                // A filled ellipse always uses fill color 3, not the element's own color.
                ec.AddSolidFill(3, true);
            }
            return ec;
        }


        public static Element CreateComplexShapeElement(List<Element> eles, MsdFillMode fill)
        {
            if (eles == null || eles.Count == 0)
            {
                return null;
            }
            ComplexShapeElement complex = new ComplexShapeElement(GeneralUtil.ActiveModel, null);
            foreach (var e in eles)
            {
                // Components are joined in list order, and AddComponentComplete must follow the
                // last one before the shape is used. When fill is requested, it uses the color the
                // finished shape already has.
                complex.AddComponentElement(e);
            }
            complex.AddComponentComplete();
            if (fill == MsdFillMode.Filled)
            {
                using (ElementPropertiesGetter pg = new ElementPropertiesGetter(complex))
                {
                    complex.AddSolidFill(pg.Color, true);
                }
            }
            return complex;
        }
    }
}
