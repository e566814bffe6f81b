/*
 * Terrain helpers that fetch the default terrain entity of a 3D space and measure a point's height
 * relative to the terrain by draping it. They also drape an alignment's plan geometry onto a
 * terrain to get a ground-line profile. That profile path first samples points along the
 * alignment, then drapes them, then reads the plain or breakline profile from the draped result.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.GeometryNET;
using Bentley.TerrainModelNET;
using Bentley.CifNET.LinearGeometry;
using KSJ.SDK.CivilSystem.Util;
using Bentley.CifNET.TerrainModel;

namespace milavan.BIMDesign.Core
{
    public class DTMHelper
    {
        public static DTMEntity GetActiveDTM(ThreeDSpace threeSpace)
        {
            if (threeSpace != null && threeSpace.DefaultDTMEntity != null)
            {
                // The as cast gives null when the default entity is not a DTMEntity.
                return threeSpace.DefaultDTMEntity as DTMEntity;
            }
            else
            {
                return null;
            }
        }


        public static bool ElevationByPoint(DTM dtm, ref DPoint3d point, out double elevation)
        {
            elevation = 0;
            DTMDrapedPoint drapedPoint = dtm.DrapePoint(point);
            // A draped code of None counts as failure: false is returned and elevation stays 0.
            if (drapedPoint.Code == DTMDrapedPointCode.None)
            {
                return false;
            }
            //地面点高程
            elevation = point.Z - drapedPoint.Coordinates.Z;
            return true;
        }

        /// <summary>
        ///  数模覆盖线路。传入线路与DTM独立，需要调用前先进行障碍检测，然后传入线路。
        /// </summary>
        /// <param name="dtm"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public static ProfileElement GetDTMProfielElement(DTM dtm, LinearEntity2dInPlan alignment)
        {
            // Points are selected at component changes with the default curve stroking, and are
            // then draped with the default option.
            LinearPointCollection linePoints = KSJCifUpdater.GetLinearPointCollectionBySelection(alignment.BaseGeometry, PointSelectionOption.ComponentChange, 0.0, Helpers.DefaultCurveStroking);
            return GetProfileFromAllPoints(dtm, linePoints, DTMDrapeOption.Default);
        }

        //传入点集和dtm得到地面线
        private static ProfileElement GetProfileFromAllPoints(DTM dtm, LinearPointCollection pts, DTMDrapeOption drapeOption)
        {
            DTMDrapedLinearElement draped_section = null;
            ProfileElement drapedCrossSection = null;
            try
            {
                // A failure while draping returns null instead of throwing.
                draped_section = Helper.DTMDrapeLinearPoints(dtm, pts);
            }
            catch (System.Exception)
            {
                return null;
            }

            // Default reads the plain draped profile, and any other option reads the breakline
            // profile.
            if (drapeOption == DTMDrapeOption.Default)
            {
                drapedCrossSection = Helper.DTMDrapedLinearElementGetProfile(draped_section);
            }
            else
            {
                // use breaklines
                drapedCrossSection = Helper.DTMDrapedLinearElementGetBreaklineProfile(draped_section);
            }

            return drapedCrossSection;
        }


    }
}
