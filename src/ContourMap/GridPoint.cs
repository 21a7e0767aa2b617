/*
 * A grid node with integer indices ii and jj, plus working data that is created on first use:
 * nearby sampling points, virtual points, expressions and creator nodes. MedianPoint averages the
 * nearest sampling points. Its quadrant relative to the node selects neighbour offsets in
 * FivePointsIndex, from which GetFiveCoefficients solves a 5x5 linear system. Reading IsIteritive
 * copies the median elevation into the node once a median exists. VirtualPoint is a GridPoint copy
 * at the same position that also lists related grid points.
 */
using System;
using System.Collections.Generic;
using Utilities.Drawing;
using Utilities.Dispose;
using Utilities.Geometry;
using MathNet.Numerics.LinearAlgebra;

namespace ContourMap
{
	[Serializable]
	public class GridPoint : Point
	{
		#region Dispose
		[NonSerialized]
		bool disposed2 = false;
		/// <summary>
		/// Virtual points, expressions, the median point, the rectangle and the neighbour list are
		/// disposed. Nearest sampling points and creator nodes are only removed from their lists.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;
			if (disposing)
			{
				if (_virtualpointlist != null)
				{
					foreach (var p in _virtualpointlist)
					{
						p.Dispose();
					}
					_virtualpointlist.Clear();
					_virtualpointlist = null;
				}
				if (_virtualpointlist_of_gridpoint != null)
				{
					foreach (var p in _virtualpointlist_of_gridpoint)
					{
						p.Dispose();
					}
					_virtualpointlist_of_gridpoint.Clear();
					_virtualpointlist_of_gridpoint = null;
				}
				if (_nearestpointlist != null)
				{
					_nearestpointlist.Clear();
					_nearestpointlist = null;
				}
				if (_medianpoint != null)
				{
					_medianpoint.Dispose();
					_medianpoint = null;
				}
				if (_iterativeequationlist != null)
				{
					foreach(var p in _iterativeequationlist)
					{
						p.Dispose();
					}
					_iterativeequationlist.Clear();
					_iterativeequationlist = null;
				}
				if (_gridpointcreatorlist != null)
				{
					_gridpointcreatorlist.Clear();
					_gridpointcreatorlist = null;
				}
				if (fault_end_point_rectangle != null)
				{
					fault_end_point_rectangle.Dispose();
					fault_end_point_rectangle = null;
				}
				if (neighbouring_sampling_point_list != null)
				{
					neighbouring_sampling_point_list.Dispose();
					neighbouring_sampling_point_list = null;
				}
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		#endregion
		public bool IsUsed = false;
		/// <summary>
		/// Grid indices, -1 until assigned. EqualsPositionIndex and GetVirtualPointByIndex match on
		/// them.
		/// </summary>
		public int ii = -1;
		public int jj = -1;
		[NonSerialized]
		protected List<VirtualPoint> _virtualpointlist = null;
		/// <summary>
		/// 以此为基准的虚网格点列表,只在计算网格点时有分配内存
		/// </summary>
		public List<VirtualPoint> VirtualPointList
		{
			get
			{
				if (_virtualpointlist == null)
				{
					_virtualpointlist = new List<VirtualPoint>();
				}
				return _virtualpointlist;
			}
		}
		[NonSerialized]
		protected List<VirtualPoint> _virtualpointlist_of_gridpoint = null;
		public List<VirtualPoint> VirtualPointListOfGridPoint
		{
			get
			{
				if (_virtualpointlist_of_gridpoint == null)
				{
					_virtualpointlist_of_gridpoint = new List<VirtualPoint>();
				}
				return _virtualpointlist_of_gridpoint;
			}
		}
		[NonSerialized]
		protected int connected_region_id = int.MinValue;
		public int ConnectedRegionID
		{
			get { return connected_region_id; }
			set
			{
				connected_region_id = value;
			}
		}
		
		/// <summary>
		/// Linear scan by indices, returning the first match or null. Reading VirtualPointList
		/// creates it if needed.
		/// </summary>
		public VirtualPoint GetVirtualPointByIndex(int ii, int jj)
		{
			for (int i = 0; i < VirtualPointList.Count; i++)
			{
				var p = VirtualPointList[i];
				if (p.ii == ii && p.jj == jj)
				{
					return p;
				}
			}
			return null;
		}
		[NonSerialized]
		protected List<SamplingPoint> _nearestpointlist = null;
		public List<SamplingPoint> NearestPointList
		{
			get
			{
				if (_nearestpointlist == null)
				{
					_nearestpointlist = new List<SamplingPoint>();
				}
				return _nearestpointlist;
			}
		}

		[NonSerialized]
		protected SamplingPoint _medianpoint;
		/// <summary>
		/// 采样点重心
		/// </summary>
		public SamplingPoint MedianPoint
		{
			// Mean of X, Y and Elevation over NearestPointList, computed once and cached, so
			// points added later are not reflected. It is null while the list is empty. Points
			// (0,0,10) and (2,4,20) give (1,2,15).
			get
			{
				if (_medianpoint == null)
				{
					if (NearestPointList != null && NearestPointList.Count > 0)
					{
						double x = 0;
						double y = 0;
						double z = 0;
						for (int i = 0; i < NearestPointList.Count; i++)
						{
							var p = NearestPointList[i];
							x += p.X;
							y += p.Y;
							z += p.Elevation;
						}
						_medianpoint = new SamplingPoint();
						_medianpoint.X = x / NearestPointList.Count;
						_medianpoint.Y = y / NearestPointList.Count;
						_medianpoint.Elevation = z / NearestPointList.Count;
					}
				}
				return _medianpoint;
			}
		}
		
		[NonSerialized]
		protected int median_point_quadrand = 0;
		/// <summary>
		/// 0 means not yet computed or no median; the first nonzero result is cached. A zero delta
		/// falls into the non-positive branch: dx=0 with dy&gt;0 gives 2, dx&gt;0 with dy=0 gives
		/// 4, and both zero gives 3. For example, dx=1 and dy=-2 give 4.
		/// </summary>
		public int MedianPointQuadrand
		{
			get
			{
				if (MedianPoint != null && median_point_quadrand == 0)
				{
					var delta_x = MedianPoint.X - this.X;
					var delta_y = MedianPoint.Y - this.Y;
					if (delta_x > 0)
					{
						if (delta_y > 0)
						{// 第一象限
							median_point_quadrand = 1;
						}
						else
						{// 第四象限
							median_point_quadrand = 4;
						}
					}
					else
					{
						if (delta_y > 0)
						{// 第二象限
							median_point_quadrand = 2;
						}
						else
						{// 第三象限
							median_point_quadrand = 3;
						}
					}
				}
				return median_point_quadrand;
			}
		}
		/// <summary>
		/// 返回五个参考点的索引列表
		/// </summary>
		public int[,] FivePointsIndex
		{
			get
			{
				var array = new int[5, 2];
				switch (MedianPointQuadrand)
				{
					case 1:
						array[0, 0] = 1;
						array[0, 1] = -1;
						array[1, 0] = 0;
						array[1, 1] = -1;
						array[2, 0] = -1;
						array[2, 1] = 0;
						array[3, 0] = -1;
						array[3, 1] = 1;
						array[4, 0] = -1;
						array[4, 1] = -1;
						break;
					case 2:
						array[0, 0] = -1;
						array[0, 1] = -1;
						array[1, 0] = -1;
						array[1, 1] = 0;
						array[2, 0] = 0;
						array[2, 1] = 1;
						array[3, 0] = 1;
						array[3, 1] = 1;
						array[4, 0] = -1;
						array[4, 1] = -1;
						break;
					case 3:
						array[0, 0] = -1;
						array[0, 1] = 1;
						array[1, 0] = 0;
						array[1, 1] = 1;
						array[2, 0] = 1;
						array[2, 1] = 0;
						array[3, 0] = 1;
						array[3, 1] = -1;
						array[4, 0] = -1;
						array[4, 1] = -1;
						break;
					case 4:
						array[0, 0] = 1;
						array[0, 1] = 1;
						array[1, 0] = 1;
						array[1, 1] = 0;
						array[2, 0] = 0;
						array[2, 1] = -1;
						array[3, 0] = -1;
						array[3, 1] = -1;
						array[4, 0] = -1;
						array[4, 1] = -1;
						break;
				}
				
				return array;
			}
		}
		/// <summary>
		/// Matrix columns 0..3 are the first four offsets (a,b) from FivePointsIndex. Column 4 is
		/// (A,B), the median's offset measured in grid intervals. The rows are a, b, a², a·b and
		/// b², solved against (0,0,2,0,2·Alpha²). In quadrant 1, column 0 is (1,-1,1,-1,1).
		/// MedianPoint must be non-null, and both intervals must be nonzero.
		/// </summary>
		private double[] GetFiveCoefficients(GridGeometrization grid_geometrization)
		{
			var coefficients = new double[5];
			var Alpha = grid_geometrization.Alpha;
			var A = (MedianPoint.X - this.X) / grid_geometrization.XInterval;
			var B = (MedianPoint.Y - this.Y) / grid_geometrization.YInterval;
			var points_index = this.FivePointsIndex;
			var matrix = Matrix<double>.Build.Dense(5, 5);
			for (var i = 0; i < 5; i++)
			{
				for (var j = 0; j < 5; j++)
				{
					if (i == 0)
					{
						if (j == 4)
						{
							matrix[i, j] = A;
						}
						else
						{
							matrix[i, j] = points_index[j, 0];
						}
					}
					else if (i == 1)
					{
						if (j == 4)
						{
							matrix[i, j] = B;
						}
						else
						{
							matrix[i, j] = points_index[j, 1];
						}
					}
					else if (i == 2)
					{
						matrix[i, j] = matrix[i - 2, j] * matrix[i - 2, j];
					}
					else if (i == 3)
					{
						matrix[i, j] = matrix[i - 3, j] * matrix[i - 2, j];
					}
					else if (i == 4)
					{
						matrix[i, j] = matrix[i - 3, j] * matrix[i - 3, j];
					}
				}
			}
			var vector = Matrix<double>.Build.Dense(5, 1);
			vector[0, 0] = 0; 
			vector[1, 0] = 0;
			vector[2, 0] = 2; 
			vector[3, 0] = 0; 
			vector[4, 0] = 2 * Alpha * Alpha;
			var result = matrix.Solve(vector);
			
			for (var i = 0; i < 5; i++)
			{
				coefficients[i] = result[i, 0];
			}
			return coefficients;
		}
		
		[NonSerialized]
		protected List<Expression> _iterativeequationlist;
		/// <summary>
		/// equation list
		/// </summary>
		public List<Expression> IterativeEquationList
		{
			get
			{
				if (_iterativeequationlist == null)
				{
					_iterativeequationlist = new List<Expression>();
				}
				return _iterativeequationlist;
			}
		}
		
		[NonSerialized]
		protected List<GridPoint> _gridpointcreatorlist;
		/// <summary>
		/// GridPoint Creator List
		/// </summary>
		public List<GridPoint> GridPointCreatorList
		{
			get
			{
				if (_gridpointcreatorlist == null)
				{
					_gridpointcreatorlist = new List<GridPoint>();
				}
				return _gridpointcreatorlist;
			}
		}
		
		/// <summary>
		/// This field is serialized, unlike the lists, so the flag survives a round trip.
		/// </summary>
		protected bool _isiteritive = true;
		/// <summary>
		/// 是否可进行迭代计算
		/// </summary>
		public bool IsIteritive
		{
			// The first read made while a median exists sets the flag to false and writes the
			// median elevation into _elevation. After that the flag stays false. Without a median,
			// the flag stays true.
			get
			{
				if (_isiteritive)
				{
					if (MedianPoint != null)
					{
						_isiteritive = false;
						_elevation = MedianPoint.Elevation;
					}
				}
				return _isiteritive;
			}
		}
		
		[NonSerialized]
		protected FaultEndPointRectangle fault_end_point_rectangle = null;
		public FaultEndPointRectangle FaultEndPointRectangle
		{
			set { fault_end_point_rectangle = value; }
			get { return fault_end_point_rectangle; }
		}
		
		[NonSerialized]
		protected NeighbouringSamplingPointList neighbouring_sampling_point_list = null;
		public NeighbouringSamplingPointList NeighbouringSamplingPointList
		{
			get 
			{
				if (neighbouring_sampling_point_list == null)
				{
					neighbouring_sampling_point_list = new NeighbouringSamplingPointList();
				}
				return neighbouring_sampling_point_list; 
			}
		}

		/// <summary>
		/// Tells whether the list exists without triggering the creation done by
		/// NeighbouringSamplingPointList.
		/// </summary>
		public bool IsNeighbouringSamplingPointList
		{
			get { return !(neighbouring_sampling_point_list == null); }
		}
		public GridPoint()
		{
			this.x = 0;
			this.y = 0;
			this._elevation = 0;
		}
		
		public GridPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
		
		public GridPoint(double x, double y, double elevation)
		{
			this.x = x;
			this.y = y;
			this._elevation = elevation;
		}
		
		/// <summary>
		/// Copies only the position, elevation and indices; lists, region id and median are not
		/// carried over.
		/// </summary>
		public GridPoint Clone()
		{
			var p = new GridPoint(x, y, _elevation);
			p.ii = this.ii;
			p.jj = this.jj;
			return p;
		}
		
		public bool EqualsPositionIndex(GridPoint other)
		{
			return ((ii == other.ii) && (jj == other.jj));
		}
	}

	/// <summary>
	/// 虚拟点
	/// 主要是解决在网格点上有一个密集的采样点时，搜索不到采样点的问题。
	/// 虚拟点与原来的网格点处于相同的位置，这样解决了上面要解决的问题。
	/// 同时，虚拟点具有GridPoint的属性。
	/// 
	/// 和虚拟点相关的计算，可以放在虚拟点中。虚拟点和网格点用同一套代码来计算可以减少工作量。
	/// </summary>
	[global::System.Serializable]
	public class VirtualPoint : GridPoint
	{
		#region Dispose
		[NonSerialized]
		private bool disposed3 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed3) return;
			if (disposing)
			{
				if (_gridpointlist != null)
				{
					_gridpointlist.Clear();
					_gridpointlist = null;
				}
			}
			base.Dispose(disposing);
			disposed3 = true;
		}
		#endregion
		protected List<GridPoint> _gridpointlist = null;
		public List<GridPoint> GridPointList
		{
			get
			{
				if (_gridpointlist == null)
				{
					_gridpointlist = new List<GridPoint>();
				}
				return _gridpointlist;
			}
		}
		public VirtualPoint()
		{
			this.x = 0;
			this.y = 0;
			this._elevation = 0;
		}
		
		public VirtualPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
		}
		
		public VirtualPoint(double x, double y, double elevation)
		{
			this.x = x;
			this.y = y;
			this._elevation = elevation;
		}
		
		/// <summary>
		/// Copies the position, elevation and indices of grid_point.
		/// </summary>
		public VirtualPoint(GridPoint owner_grid_point, GridPoint grid_point)
		{
			x = grid_point.X;
			y = grid_point.Y;
			_elevation = grid_point.Elevation;
			ii = grid_point.ii;
			jj = grid_point.jj;
		}
		
		/// <summary>
		/// Looks up the real grid node with the same ii and jj.
		/// </summary>
		private GridPoint ToGridPoint(GridGeometrization grid_geometrization)
		{
			return grid_geometrization.GetGridPoint(ii, jj);
		}
		
		private bool IsExistGridPoint(GridPoint grid_point)
		{
			for (int i = 0; i < GridPointList.Count; i++)
			{
				var p = GridPointList[i];
				if (p == grid_point)
				{
					return true;
				}
			}
			return false;
		}
		
		public VirtualPoint Clone()
		{
			var p = new VirtualPoint(x, y, _elevation);
			p.ii = this.ii;
			p.jj = this.jj;
			return p;
		}
	}
}
