/*
 * Represents one edge of a triangulation as a pair of point indices plus up to two adjacent
 * triangle indices, with -1 marking an empty triangle slot. Triangles are attached through
 * LinkTriangle, which also recomputes the edge type, so border versus inner follows from how many
 * slots are filled. Equality and hashing treat the endpoint pair as unordered, so an edge can be
 * found in hashed collections from either direction. The searched flag, fault and point index
 * lists and owning grid point are extra state for callers; the lists are created on first access
 * and released by Dispose.
 */
using System;
using System.Collections.Generic;

namespace ContourMap {
    /*
     * 边
     * 至少与一个三角形相连
     */
     [Serializable()]
    public class Edge : IEquatable<Edge>, ICloneable, IDisposable
    {              
        //---边类型
        public enum TYPE
        {
            invalid = 0,//无效
            border,//只与一个三角形相连
            inner,//与两个三角形相连
            fault,//断层
            virtualedge,
        }

        /// <summary>
        /// Starts as invalid from the two-point constructors and is overwritten by LinkTriangle, so
        /// a fault type set earlier does not survive linking a triangle.
        /// </summary>
        protected TYPE _type;//边的类型
        public TYPE Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int p1;//端点1      
        public int p2;//端点2      
        /// <summary>
        /// Slots fill in order, index 0 first and then index 1; -1 means no triangle in that slot.
        /// </summary>
        public int[] triangle;//最多两个相邻三角形        
        protected GridPoint owner_grid_point = null;
        public GridPoint OwnerGridPoint
        {
            get { return owner_grid_point; }
            set
            {
                owner_grid_point = value;
            }
        }
        /// <summary>
        /// Excluded from serialization, so a deserialized edge reads as not disposed.
        /// </summary>
        [NonSerialized]
        private bool disposed = false;
        //tmp用 
        protected bool searched = false;
        
      
        protected List<int> _FaultIndexList = null;
        public List<int> FaultIndexList
        {
            get
            {
                // Created on first read so edges that never record faults carry no list; reading
                // after Dispose creates a new empty list.
                if (_FaultIndexList == null)
                {
                    _FaultIndexList = new List<int>();
                }
                return _FaultIndexList;
            }
        }
        protected List<int> _PointIndexList = null;
        public List<int> PointIndexList
        {
            get
            {
                if ( _PointIndexList == null )
                {
                    _PointIndexList = new List<int>();
                }
                return _PointIndexList;
            }
        }

        
        /// <summary>
        /// Runs only when Dispose was not called; with disposing false it just sets the flag and
        /// leaves managed references alone.
        /// </summary>
        ~Edge()
        {
            Dispose( false );
        }
        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }
        protected virtual void Dispose( bool disposing )
        {
            // Once the flag is set, further calls return immediately.
            if( this.disposed == true )
            {
                return;
            }
            if( disposing == true )
            {
                this.owner_grid_point = null;

                if (this._FaultIndexList != null)
                {
                    this._FaultIndexList.Clear();
                    this._FaultIndexList = null;
                }
                if (this._PointIndexList != null)
                {
                    this._PointIndexList.Clear();
                    this._PointIndexList = null;
                }              
            }
            this.disposed = true;
        }
         
        //--------------------

        public Edge() : this(0, 0)
        {
        }

        public Edge(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;

            //--断层
            _type = TYPE.invalid;
            // Both slots start empty, so the first LinkTriangle call fills slot 0.
            triangle = new int[2] { -1, -1 };
            
            searched = false;
        }


        public Edge(int point1, int point2, TYPE type)
        {
            p1 = point1;
            p2 = point2;
            _type = type;
            triangle = new int[2] { -1, -1 };
            searched = false;
        }

	    //---
	
        public void SetValues(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;
        }


        public Edge Clone()
        {
            // The owner grid point and the index lists are not copied, and the clone gets its own
            // triangle array, so linking triangles on it leaves the source untouched.
            Edge edge = new Edge();
            edge.p1 = this.p1;
            edge.p2 = this.p2;
            edge._type = this._type;
            edge.triangle[0] = this.triangle[0];
            edge.triangle[1] = this.triangle[1];
            edge.searched = this.searched;
	        return edge; 
        }
         
        #region //ICloneable Members
            object ICloneable.Clone()
            {
                return Clone();
            }
        #endregion//ICloneable Members   


        #region //IEquatable 借口
        public bool Equals(Edge other)
        {
            // Equality ignores direction, so (a, b) equals (b, a); GetHashCode ignores it too.
            if ((this.p1 == other.p2 && this.p2 == other.p1))
            {
                return true;
            }
            return (this.p1 == other.p1 && this.p2 == other.p2);
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so (3, 7) and (7, 3) both hash to 4, matching the direction-free
            // Equals.
            return this.p1 ^ this.p2;
        }
        #endregion //IEquatable 借口


        /// <summary>
        /// 绑定三角形序号.
        /// </summary>
        /// <param name="triangle_index"></param>
        public void LinkTriangle(int triangle_index)
        {
            // For a fresh edge, LinkTriangle(5) gives slots [5, -1]; LinkTriangle(8) then gives
            // [5, 8]; a third call such as LinkTriangle(9) overwrites slot 1, giving [5, 9].
            if (this.triangle[0] == -1)
            {
                this.triangle[0] = triangle_index;
            }
            else
            {
                this.triangle[1] = triangle_index;
            }

            //是否是边界线
            if ( this.triangle[0] != -1 && this.triangle[1] != -1 )
            {
                _type = TYPE.inner;
            }
            else
            {
                _type = TYPE.border;
            }
        }

        //是否是边线
        public bool IsBorder()
        {
            return (_type == TYPE.border);
        }

        //是否是内部线
        public bool IsInner()
        {
            return (_type == TYPE.inner);
        }

        public bool IsFault()
        {
            return (_type == TYPE.fault);
        }

        //查找除自己 p1 外的点,不包含返回 -1;
        public int GetOtherPoint(int p1)
        {
            // The parameter hides the field, so this.p1 is the edge's own endpoint; for edge (3,
            // 7), passing 3 gives 7, passing 7 gives 3 and passing 5 gives -1.
            if (p1 == this.p1)
            {
                return this.p2;
            }
            else if (p1 == this.p2)
            {
                return this.p1;
            }
            else
            {
                return -1;
            }
        }

        ///<summary>
        ///得到两直线的公共点
        ///无效返回 -1.
        ///</summary>
        public static int PointOfIntersect(Edge edge1, Edge edge2)
        {
            // Endpoints equal to -1 are never reported as shared. For (3, 7) and (7, 9), p1 3
            // matches neither end, then p2 7 matches, so 7 is returned.
            if (edge1.p1 != -1 && (edge1.p1 == edge2.p1 || edge1.p1 == edge2.p2))
            {
                return edge1.p1;
            }
            else if (edge1.p2 != -1 && (edge1.p2 == edge2.p1 || edge1.p2 == edge2.p2))
            {
                return edge1.p2;
            }
            return -1;
        }

        //得到与边连接的三角形
        public int GetTriangle(int triangle_index)
        {
            // Only positions 0 and 1 exist; any other position yields -1, the same value as an
            // empty slot.
            if (triangle_index >= 0 && triangle_index < 2)
            {
                return triangle[triangle_index];
            }
            return -1;
        }
        //得到另一个与边连接的三角形
        public int GetOtherTriangle(int triangle_index)
        {
            // Returns the first slot that differs from the argument: for slots [5, 8], passing 5
            // gives 8; for [5, -1], passing 5 gives -1, meaning no neighbour; passing an unrelated
            // index returns slot 0.
            for (int i = 0; i < 2; i++)
            {
                if (triangle[i] != triangle_index)
                {
                    return triangle[i];
                }
            }
            return -1;
        }

        //已被搜索过
        public bool Searched
        {
            get { return searched; }
            set { searched = value; }
        }

        public string TwoPointToString(GridGeometrization grid_geometrization)
        {
            // Each endpoint is shown as its (line, column) position taken from the grid
            // geometrization.
            return "p1:(" + grid_geometrization.GetGridPointLineIndex(this.p1) + "," + grid_geometrization.GetGridPointColumnIndex(this.p1) + ")" +
                    " p2:(" + grid_geometrization.GetGridPointLineIndex(this.p2) + "," + grid_geometrization.GetGridPointColumnIndex(this.p2) + ")";

        }
    }
}
