using System;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the shape types of a graphical asset.
    /// </summary>
    [Flags]
    public enum ShapeType
    {
        /// <summary>
        /// 3D shape.
        /// </summary>
        _3D = 1,

        /// <summary>
        /// 2D top view.
        /// </summary>
        _2DTop = 2,

        /// <summary>
        /// 2D front view.
        /// </summary>
        _2DFront = 4,

        /// <summary>
        /// 2D left side view.
        /// </summary>
        _2DSideLeft = 8,

        /// <summary>
        /// 2D right side view.
        /// </summary>
        _2DSideRight = 16
    }
}
