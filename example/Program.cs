/*
 * Runs the library end to end on the in-memory host. It builds an alignment through three 3D
 * points in a new object space and geometric model, then reads a point at distance 750 and offset
 * 3.5 on it. It adds a corridor on the alignment and finds that corridor again by name. Last, it
 * draws a line, stores it, sets its colour and reads the stored copy back.
 */
using System;
using System.Collections.Generic;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.Model;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;

namespace Example
{
    /// <summary>
    /// What an add-in does with the library, here on the host stand-in: an alignment from 3D
    /// points, a point on it with its station, a corridor on it, and a coloured line.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ObjectSpace space = new ObjectSpace();
            GeometricModel model = new GeometricModel();
            List<DPoint3d> points = new List<DPoint3d> { new DPoint3d(0, 0, 100), new DPoint3d(600, 800, 110), new DPoint3d(1600, 800, 105) };
            LinearEntity2dInPlan road = AlignmentUtil.CreateAlignmentByPointsAndElements(space, model, points, "Main line");
            // Only the stationing changes here; the geometry built from the three points stays as
            // it was.
            road.StationingEntity.StartStation = 12000;
            Console.WriteLine("Alignment: " + road.Name);

            DPoint3d point = AlignmentUtil.GetPointAtThreeDSpace(road, 750, 3.5);
            Console.WriteLine("At {0}, 3.5 m right: ({1:F3}, {2:F3}, {3:F3})", AlignmentDLUtil.GetBreakSFromDis(road, 750), point.X, point.Y, point.Z);

            Corridor corridor = CorridorUtil.NewCorridor(road, "Main corridor", space, model);
            Console.WriteLine("Corridor: " + CorridorUtil.GetCorridorByName(road, corridor.Name, model).Name);

            Element line = KSJTwoDElementUtil.CreateLineElement2(DPoint3d.Zero, new DPoint3d(10, 0, 0));
            line.AddToModel();
            line.SetElementColor(3);
            // The getter is built on a fresh copy fetched through the stored element ref, so the
            // colour printed is what the model holds rather than the local object's value.
            using (ElementPropertiesGetter stored = new ElementPropertiesGetter(Element.GetFromElementRef(line.GetNativeElementRef())))
            {
                Console.WriteLine("Line {0} on level {1}, colour {2}", line.ElementId, ElementUtil.LevelName(line), stored.Color);
            }
        }
    }
}
