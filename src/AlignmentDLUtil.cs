/*
 * Converts between station strings and distances along a plan alignment. A station string is
 * parsed against the road's stationing and then shifted so the distance counts from the start
 * station. A distance is formatted back into a station string. Both directions go through the
 * shared CivilFormatFactory instance.
 */
using Bentley.CifNET.GeometryModel;
using KSJ.SDK.CivilSystem.Factory;

namespace milavan.BIMDesign.Core
{
    public class AlignmentDLUtil
    {
        /// <summary>
        /// 获取每个断链库中的断链点到起始桩号的距离
        /// </summary>
        /// <param name="DLStr"></param>
        /// <returns></returns>
        private static double GetDisFromStation(LinearEntity2dInPlan road, string DLStr)
        {
            double distance = 0;
            if (string.IsNullOrEmpty(DLStr))
            {
                return distance;
            }
            // When StationingEntity is null the subtraction below is skipped, so the parsed value
            // comes back unshifted. Otherwise, a start station of 1000 and a parsed value of 1250
            // give 250.
            distance = CivilFormatFactory.Instance.ParseStation(DLStr, road.StationingEntity);
            if (road.StationingEntity != null)
            {
                distance = distance - road.StationingEntity.StartStation;
            }
            return distance;
        }

        /// <summary>
        /// 获取断链点获取起始桩号的距离
        /// </summary>
        /// <param name="road"></param>
        /// <param name="breakS">里程格式(DLK?+???xxx)</param>
        /// <returns></returns>
        public static double GetDisFromBreakS(LinearEntity2dInPlan road, string breakS)
        {
            // A null road gives 0, and so does a null or empty station string further on.
            if (road == null)
            {
                return 0;
            }
            return GetDisFromStation(road, breakS);
        }

        public static string GetBreakSFromDis(LinearEntity2dInPlan road, double dis)
        {
            // Inverse of GetDisFromBreakS, except that dis is handed to the formatter unchanged
            // and no start-station offset is added here.
            return CivilFormatFactory.Instance.FormattedStationByDistance(dis, road);
        }
    }
}
