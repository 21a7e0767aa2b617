/*
 * Border points are isoline points tagged with a role and a used flag. Made from a bare geometry
 * point, one is a border vertex at elevation 0. Made from an isoline point, it takes that point's
 * elevation, a copy of its position and its owner links, and is tagged as an isoline start point.
 */
using System;
using System.Collections.Generic;

using Utilities.Geometry;

namespace ContourMap
{
    class BorderPoint : IsolinePoint
    {
        public enum TYPE { eIsolineStartPoint, eIsolineEndPoint, eBorderVertexPoint };
        public TYPE type;

        public bool used;

        public BorderPoint(Utilities.Geometry.Point point)
            : base(0, point)
        {
            this.type = TYPE.eBorderVertexPoint;
            this.used = false;
        }

        public BorderPoint(IsolinePoint isoline_point)
            : base(isoline_point)
        {
            this.type = TYPE.eIsolineStartPoint;
            this.used = false;
        }

        #region IEquatable<BorderPoint> 成员

        /// <summary>
        /// Two border points are equal when their positions are equal; elevation, type and links
        /// play no part.
        /// </summary>
        public bool Equals(BorderPoint other)
        {
            return this.point.Equals(other.point);
        }

        #endregion

        #region ICloneable 成员

        /// <summary>
        /// The base clone keeps only elevation and a copy of the position. So the copy has no owner
        /// links, and its type is eIsolineStartPoint whatever this point's type is.
        /// </summary>
        public new BorderPoint Clone()
        {
            BorderPoint isoline_point = new BorderPoint(base.Clone());
            return isoline_point;
        }

        #endregion
    }

    class BorderPointList : List<BorderPoint>
    {
    }
}
