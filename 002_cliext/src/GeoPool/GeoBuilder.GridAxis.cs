using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace GeoPool
{
    public partial class GeoBuilder
    {
        /// <summary>
        /// The curve of a grid as axis data for CALMELIOWriter.AddAuxAxisEdo: byte 0 is the kind
        /// (1 line, 2 arc), then doubles: start x y z, end x y z, and for an arc center x y z and radius.
        /// </summary>
        /// <param name="grid"></param>
        public static byte[] CreateAuxAxis(Grid grid)
        {
            if (null == grid)
                return null;

            Curve curve = grid.Curve;
            Arc arc = curve as Arc;
            XYZ start = curve.GetEndPoint(0);
            XYZ end = curve.GetEndPoint(1);
            List<double> values = new List<double> { start.X, start.Y, start.Z, end.X, end.Y, end.Z };
            if (null != arc)
                values.AddRange(new double[] { arc.Center.X, arc.Center.Y, arc.Center.Z, arc.Radius });

            List<byte> axis = new List<byte> { (byte)(null != arc ? 2 : 1) };
            foreach (double value in values)
                axis.AddRange(BitConverter.GetBytes(value));
            return axis.ToArray();
        }
    }
}
