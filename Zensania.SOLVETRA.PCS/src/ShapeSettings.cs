using System;
using System.Xml.Linq;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represent shape conversion option class.
    /// </summary>
    public sealed class ShapeSettings
    {
        /// <summary>Create an instance of ShapeSettings type.</summary>
        public ShapeSettings()
        {
            Compress = false;
            FloatPrecision = 0;
            IncludeHost = false;
            ShapeTypes = 0;
            UseWorldCoordinates = false;
        }

        /// <summary>3D shape identifier.</summary>
        public static string Shape3D = "3D";

        /// <summary>Top view 2D shape identifier.</summary>
        public static string Shape2DTop = "2DTop";

        /// <summary>Front view 2D shape identifier.</summary>
        public static string Shape2DFront = "2DFront";

        /// <summary>Left side view 2D shape identifier.</summary>
        public static string Shape2DSideLeft = "2DSideLeft";

        /// <summary>Right side view 2D shape identifier.</summary>
        public static string Shape2DSideRight = "2DSideRight";

        /// <summary>Float precision.</summary>
        public uint FloatPrecision { get; set; }

        /// <summary>Indicate if the result shape should be compressed to gzip format or not.</summary>
        public bool Compress { get; set; }

        /// <summary>Bits corresponding to the shape type (3D or 2D variants) to return.</summary>
        public uint ShapeTypes { get; set; }

        /// <summary>Indicate if the facility/host shape also must be returned in the result or not.</summary>
        public bool IncludeHost { get; set; }

        /// <summary>Indicate if the result should use geographic coordinates or not.</summary>
        public bool UseWorldCoordinates { get; set; }
    }

    /// <summary>
    /// Represent a 3D point with X, Y, Z coordinates.
    /// </summary>
    public class Point3D
    {
        /// <summary>Indicate the X coordinate value.</summary>
        public int X { get; set; }

        /// <summary>Indicate the Y coordinate value.</summary>
        public int Y { get; set; }

        /// <summary>Indicate the Z coordinate value.</summary>
        public int Z { get; set; }

        /// <summary>Create a POINT_3D instance.</summary>
        public Point3D()
        {
            X = Y = Z = 0;
        }

        /// <summary>Create a POINT_3D instance given 3 values.</summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public Point3D(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>Get a string representation of this point.</summary>
        /// <returns>String representation of this point.</returns>
        /// <remarks>Overridden method allows to represent a POINT_3D instance as a non-empty string.</remarks>
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }

    /// <summary>
    /// Represent 3D vector with X, Y, Z values.
    /// </summary>
    public class Vector3D
    {
        /// <summary>Indicate the X value.</summary>
        public float X { get; set; }

        /// <summary>Indicate the Y value.</summary>
        public float Y { get; set; }

        /// <summary>Indicate the Z value.</summary>
        public float Z { get; set; }

        /// <summary>Create a VECTOR_3D instance</summary>
        public Vector3D()
        {
            X = Y = Z = 0;
        }

        /// <summary>Create a VECTOR_3D instance given 3 values.</summary>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <param name="z">Z value</param>
        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>Get a string representation of this vector.</summary>
        /// <returns>String representation of this vector.</returns>
        /// <remarks>Overridden method allows to represent a VECTOR_3D instance as a non-empty string.</remarks>
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
}
