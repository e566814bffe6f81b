/*
 * Corridor helpers that load a template from a template library, create a road-based corridor on
 * an alignment, and find a corridor by its own name together with its base alignment's name. They
 * also delete a corridor and list or find the final 3D feature lines it produces. Deletion goes
 * through the name lookup. Creation and deletion persist through the passed object space. Failures
 * while loading a template or searching corridors are swallowed and reported as null.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.Objects;
using Bentley.CifNET.Model;
using System;
using System.Collections.Generic;
using static Bentley.CifNET.GeometryModel.RoadwayDesigner.Corridor;

namespace milavan.BIMDesign.Core
{
    public class CorridorUtil
    {
        /// <summary>
        /// 传入库路径和模板名称找到对应的模板对象
        /// </summary>
        /// <param name="libPath">模板库路径</param>
        /// <param name="templatePath">模板名称</param>
        /// <returns></returns>
        public static Template FindTemplate(string libPath, string templatePath)
        {
            bool isGenerationSurfaceValid = true;
            try
            {
                // GetTemplateXml fills isGenerationSurfaceValid, which is then handed to the
                // Template. Any exception while reading or building the template yields null.
                string xml = TemplateHelpers.GetTemplateXml(libPath, templatePath, ref isGenerationSurfaceValid, false);
                return new Template(xml, isGenerationSurfaceValid) { LibraryPath = libPath };
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool DeleteCorridor(LinearEntity2dInPlan road, string corridorName, IObjectSpace space, GeometricModel geometricModel)
        {
            Corridor corr = GetCorridorByName(road, corridorName, geometricModel);
            if (corr != null)
            {
                // The corridor is marked, then the corridor set and the corridor are persisted.
                // False is returned when no corridor matches both names.
                space.MarkForDeletion(corr);
                space.PersistChanges(geometricModel.CorridorSet);
                space.PersistChanges(corr);
                return true;
            }
            return false;
        }

        //生成一个走廊
        public static Corridor NewCorridor(LinearEntity2dInPlan road, string corridorName, IObjectSpace space, GeometricModel geometricModel)
        {
            // Persists the corridor, then the corridor set, then the road, which carries the rule
            // for the existing parameters.
            //创建走廊
            Corridor corridor = geometricModel.AddCorridor(corridorName, road, CorridorType.RoadBase, CorridorSubType.Default);
            // Persist the data
            space.PersistChanges(corridor); // persists the corridor
            space.PersistChanges(geometricModel.CorridorSet); // persists the corridor set
            space.PersistChanges(road);  // persists the rule for the existng params
            return corridor;
        }

        /// <summary>
        /// 通过名称获取对应的走廊
        /// </summary>
        /// <param name="corr"></param>
        /// <returns></returns>
        public static Corridor GetCorridorByName(LinearEntity2dInPlan road, string corrN, GeometricModel geometricModel)
        {
            LinearEntity plan = null;
            IEnumerable<Corridor> corridors = geometricModel.CorridorSet.Corridors;
            if (corridors != null)
            {
                // A corridor with no base horizontal is skipped; any other exception abandons the
                // whole search and returns null.
                try
                {
                    //所有走廊，名字一样直接返回
                    foreach (Corridor corr in corridors)
                    {
                        // A corridor matches only when its own name equals corrN and its base
                        // horizontal's name equals road.Name. The first such corridor in set order
                        // is returned.
                        plan = corr.BaseRule.TrueBaseHorizontal;
                        if (plan != null && road.Name == plan.Name && corr.Name == corrN)
                        {
                            return corr;
                        }
                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        public static void GetFeatureLineName(Corridor CorridorTemp, ref List<string> strList)
        {
            // The list is cleared first, so afterwards it holds only this corridor's names, sorted
            // with the default string comparer. A null corridor leaves the list empty.
            strList.Clear();
            if (CorridorTemp != null)
            {
                foreach (LinearEntity3d le in CorridorTemp.GetFinalLinearEntities())
                {
                    strList.Add(le.Name);
                }
            }
            strList.Sort();
        }
        public static LinearEntity3d GetFeatureLineFromName(Corridor CorridorTemp, string name)
        {
            if (CorridorTemp != null)
            {
                // The first final linear entity whose name matches exactly is returned. A null
                // corridor or no match gives null.
                foreach (LinearEntity3d le in CorridorTemp.GetFinalLinearEntities())
                {
                    if (le.Name == name)
                    {
                        return le;
                    }
                }
            }
            return null;
        }
    }
}
