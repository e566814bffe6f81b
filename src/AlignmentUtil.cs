/*
 * Helpers for plan alignments in a geometric model. They find an alignment by name, optionally
 * across every model reachable through references, and delete it. They sample a 3D point along an
 * alignment from its plan geometry and active profile, and flatten complex elements into their
 * simple parts. They also build a new alignment with a matching profile from a list of 3D points.
 * Name lookup relies on GetallModel to collect the models to search, and creation uses
 * GetFeatureFactoryByNameAndDomainClass so the plan and profile entities share one feature
 * definition. Creation and deletion persist through the passed object space before returning.
 */
using System;
using System.Collections.Generic;
using Bentley.CifNET.ContentManagementModel;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.GeometryNET;

namespace milavan.BIMDesign.Core
{
    public class AlignmentUtil
    {
        /// <summary>
        /// 获取临近空间中线路上中线的三维点
        /// </summary>
        /// <param name="alignment"></param>
        /// <param name="distance"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static DPoint3d GetPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset)
        {
            // X and Y come from the plan point at the given distance and offset. Z is replaced by
            // the profile elevation, which is 0 when the alignment has no active profile.
            double zValue;
            DPoint3d threeDpoint = GetLinearPointAtThreeDSpace(alignment, distance, offset, out zValue).Coordinates;
            threeDpoint.Z = zValue;
            return threeDpoint;
        }

        public static bool DeleteAlignment(string AlignmentName, IObjectSpace space, GeometricModel geometricModel, bool includecankao = false)
        {
            // By default only geometricModel itself is searched here, whereas GetPlanEntityOfRoad
            // on its own defaults to searching referenced models too.
            LinearEntity plan = GetPlanEntityOfRoad(AlignmentName, geometricModel, includecankao);
            if (plan != null)
            {
                // The entity is marked first, then the corridor set and the entity are persisted.
                // When no alignment of that name is found, false is returned and nothing is
                // changed.
                space.MarkForDeletion(plan);
                space.PersistChanges(geometricModel.CorridorSet);
                space.PersistChanges(plan);
                return true;
            }
            return false;
        }

        public static LinearEntity GetPlanEntityOfRoad(string name, GeometricModel geometricModel, bool includecankao = true)
        {
            List<GeometricModel> gmList = new List<GeometricModel>();
            // With includecankao, models are searched in the order GetallModel adds them, and the
            // first model holding a matching name wins.
            if (includecankao)
            {
                gmList = GetallModel(geometricModel);
            }
            else
            {
                gmList.Add(geometricModel);
            }
            LinearEntity plan = null;
            //获取线路平面
            foreach (GeometricModel mod in gmList)
            {
                // Models without a 3D space are skipped entirely, even if their name set holds the
                // alignment.
                if (mod.ThreeDSpace != null)
                {
                    LinearEntityNameSet nameSet = mod.LinearEntityNameSet;
                    if (nameSet != null)
                    {
                        plan = null;
                        foreach (LinearEntity le in nameSet.GetEntities())
                        {
                            // Names are compared with string equality, which is exact and
                            // case-sensitive.
                            if (le.Name == name)
                            {
                                plan = le;
                                break;
                            }
                        }
                        if (plan != null)
                        {
                            return plan;
                        }
                    }
                }
            }
            return null;
        }

        public static List<GeometricModel> GetallModel(GeometricModel geometricModel, List<GeometricModel> gmList = null)
        {
            if (gmList == null)
            {
                gmList = new List<GeometricModel>();
            }
            // The model is added before its references are walked, so the list is in depth-first
            // pre-order with the starting model first.
            gmList.Add(geometricModel);
            // Models already in the list are not entered again, so models that reference each
            // other end the search and a model reached twice appears once.
            IEnumerable<GeometricModel> referenceModels = geometricModel.GetReferenceModels();
            foreach (GeometricModel child in referenceModels)
            {
                if (!gmList.Contains(child))
                {
                    GetallModel(child, gmList);
                }
            }
            return gmList;
        }

        public static LinearPoint GetLinearPointAtThreeDSpace(LinearEntity2dInPlan alignment, double distance, double offset, out double zValue)
        {
            zValue = 0;
            LinearPoint epoint = alignment.BaseGeometry.GetPointAtDistanceOffset(distance, offset);
            if (alignment.ActiveProfileEntity == null)
            {
                //  没有断面
                zValue = 0;
                return epoint;
            }
            // The same distance is used as the profile X, so profile X has to be measured along
            // the alignment from its start. The returned point keeps its plan coordinates, and the
            // elevation leaves only through zValue.
            zValue = alignment.ActiveProfileEntity.BaseProfileGeometry.GetYAtX(distance);
            return epoint;
        }


        /// <summary>
        /// 获取链组线条的子线，当线条为链组线条时
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static List<LinearElement> GetSubEle(LinearElement line)
        {
            List<LinearElement> resList = new List<LinearElement>();
            // Recursion reaches nested complexes, so the result holds only non-complex elements,
            // in sub-element order. A non-complex line comes back as a one-element list.
            if (line is LinearComplex)
            {
                foreach (LinearElement ele in (line as LinearComplex).GetSubLinearElements())
                {
                    resList.AddRange(GetSubEle(ele));
                }
            }
            else
            {
                resList.Add(line);
            }
            return resList;
        }
        /// <summary>
        /// 通过点和线条创建线路
        /// </summary>
        /// <param name="objSpace"></param>
        /// <param name="geoModel"></param>
        /// <param name="listPoints"></param>
        /// <param name="strName"></param>
        /// <param name="featureName"></param>
        /// <returns></returns>
        public static LinearEntity2dInPlan CreateAlignmentByPointsAndElements(IObjectSpace objSpace, GeometricModel geoModel, List<DPoint3d> listPoints, string strName,
            string featureName = "Alignment\\Geom_Baseline")
        {
            // Fewer than two points, or no list, return null before anything is created in the
            // model.
            if (listPoints == null)
            {
                return null;
            }
            if (listPoints.Count < 2)
            {
                return null;
            }
            LineString line = new LineString(listPoints.ToArray());
            //由各个线段组成线路断面
            List<DPoint3d> profilePoints = new List<DPoint3d>();
            //////开始里程
            double dDis = 0;
            double dAccumulate = 0;
            // The profile is built from the same points: X is the running horizontal (XY) distance
            // from the first point and Y is that point's Z. For points (0,0,10), (3,4,12) and
            // (3,10,11), the profile is (0,10), (5,12), (11,11).
            for (int i = 0; i < listPoints.Count; i++)
            {
                DPoint3d point = listPoints[i];
                if (i != 0)
                {
                    DPoint3d previousPoint = listPoints[i - 1];
                    dDis = previousPoint.DistanceXY(point);
                    dAccumulate = dAccumulate + dDis;
                }
                point.X = dAccumulate;
                point.Y = listPoints[i].Z;
                point.Z = 0;
                profilePoints.Add(point);
            }
            ProfileLineString profileLineString = new ProfileLineString(profilePoints.ToArray());
            // If no feature definition has that name, a factory without object settings is used
            // and creation still proceeds.
            DefaultFeatureFactory factory = GetFeatureFactoryByNameAndDomainClass(objSpace, featureName);
            // The name set is asked for an available name based on strName. That one name is given
            // to both the alignment and its profile.
            string altName = geoModel.LinearEntityNameSet.GetNextAvailableName(strName, null);
            // Create the alignment entity using the factory
            LinearEntity2dInPlan alignment = geoModel.PlanSpace.GetFeaturizedLinearEntity2dInPlanFactory(altName, factory).CreateLinearEntity2d(line) as LinearEntity2dInPlan;
            // Create the Long Section Design entity from the horizontal entity - must exist in order to create profile
            LongSectionSpace lss = alignment.LongSectionSpace;
            if (lss == null)
            {
                lss = LongSectionSpace.CreateInstance(objSpace, alignment);
            }
            // Create the profile entity using the entity factory
            ProfileEntity profile = lss.GetFeaturizedProfileEntityFactory(altName, factory).CreateProfileEntity(profileLineString);
            // Dependent on How the entity was created - set its names
            ILinearEntity3dFactory factory3d = geoModel.ThreeDSpace.GetLinearEntity3dFactory();
            // Without a 3D factory the profile is still created and persisted, but it is not set
            // as the active profile here.
            if (factory3d != null)
            {
                alignment.SetActiveProfileEntityByFactory(profile, factory3d);
            }
            //
            // Persist
            //
            objSpace.PersistChanges(profile);
            objSpace.PersistChanges(alignment);
            return alignment;
        }


        public static DefaultFeatureFactory GetFeatureFactoryByNameAndDomainClass(IObjectSpace objectSpace, string featureDefinitionName)
        {
            ObjectSettings objSettings;
            // A settings-less factory is the fallback when no object settings carry that name. On
            // a match, a fresh factory is created and given the settings.
            DefaultFeatureFactory factory = new DefaultFeatureFactory();
            if (ContentManagementModel.TryGetObjectSettingsByName(objectSpace, featureDefinitionName, out objSettings))
            {
                factory = new DefaultFeatureFactory();
                factory.ObjectSettings = objSettings;
            }
            return factory;
        }
    }
}
