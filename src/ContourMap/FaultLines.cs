/*
 * Builds fault polylines from rows of line id and x/y coordinates and prepares them for later
 * cutting of the grid. Load(string) reads a text file into a three-column DataTable, and
 * Load(DataTable) turns runs of rows into FaultLine objects owned by this list. Prepare must run
 * JoinToFaultLine before SearchIntersectionPointList, because joining inserts new end points and
 * segments that the crossing search then sees. Crossing records are kept in IntersectionPointList,
 * which is rebuilt on each search. IsCross, GetRange and Draw query or render all lines, and
 * Dispose disposes the crossing records and every line before emptying the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data;
using Utilities.Geometry;
using Utilities.Transform;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// Summary description for FaultLines.
	/// </summary>
	[global::System.Serializable]
	public class FaultLines : List<FaultLine>, IDisposable
	{
		#region Dispose
		[NonSerialized]
		bool disposed = false;

		~FaultLines()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The finalizer passes false, so only the flag is set; the lines and crossing records are
		/// disposed only from the public Dispose. The Isolines reference is cleared, not disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			if (disposing)
			{
				isolines = null;
				if (intersection_point_list != null)
				{
					foreach (var p in intersection_point_list)
					{
						p.Dispose();
					}
					intersection_point_list.Clear();
					intersection_point_list = null;
				}
				foreach (var p in this)
				{
					p.Dispose();
				}
				this.Clear();
			}
			disposed = true;
		}
		#endregion
		
		public Isolines isolines;
		
		/// <summary>
		/// Creates the list on first read, so callers never get null from here. The public field
		/// can still be null until then, and again after Dispose.
		/// </summary>
		public List<FaultLineAndFaultLine> IntersectionPointList
		{
			get
			{
				if (intersection_point_list == null)
				{
					intersection_point_list = new List<FaultLineAndFaultLine>();
				}
				return intersection_point_list;
			}
		}
		
		/// <summary>
		/// 断层相交点列表
		/// </summary>
		public List<FaultLineAndFaultLine> intersection_point_list = null;
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="isolines"></param>
		public FaultLines(Isolines isolines) : base()
		{
			this.isolines = isolines;
		}

		public void Prepare()
		{
			JoinToFaultLine();
			SearchIntersectionPointList();
		}
		/// <summary>
		/// 搜索相交点列表，并查找相交线的AB点，以为后面对网格切割做准备
		/// </summary>
		public void SearchIntersectionPointList()
		{
			// 清空列表
			IntersectionPointList.Clear();
			// Each segment j..j+1 of line i is tested against every later line k > i, so each pair
			// of lines is checked in one order only. Each IsCross call yields at most one segment
			// index, so at most one crossing is recorded per segment per other line.
			for (int i = 0; i < Count; i++)
			{
				var faultline = this[i];
				for (int j = 0; j < faultline.Count - 1; j++)
				{
					var p1 = faultline[j];
					var p2 = faultline[j + 1];
					
					// 搜索断层线的相交点
					for (int k = i + 1; k < Count; k++)
					{
						var other_faultline = this[k];
						
						var other_index = other_faultline.IsCross(p1, p2);
						if (other_index != -1)
						{
							var other_p1 = other_faultline[other_index];
							var other_p2 = other_faultline[other_index + 1];

							var intersection_point = Lines.PointOfIntersect(p1, p2, other_p1, other_p2);
							
							// The record keeps both segments as index pairs, start and end on this
							// line and other_start and other_end on the other line.
							var p = new FaultLineAndFaultLine(intersection_point.X, intersection_point.Y);
							p.faultline = faultline;
							p.start = j;
							p.end = j + 1;
							p.other_faultline = other_faultline;
							p.other_start = other_index;
							p.other_end = other_index + 1;
							// A new record is added only if no stored record is Equal to it. The
							// linear scan makes the search grow with the square of the number of
							// crossings.
							bool add_result = false;
							for (int q = 0; q < IntersectionPointList.Count; q++)
							{
								if (IntersectionPointList[q].Equals(p))
								{
									add_result = true;
									break;
								}
							}
							if (add_result == false)
							{
								IntersectionPointList.Add(p);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// For each line with at least two points, tries to extend its first and its last segment
		/// onto every other line. other_faultline.JoinToFaultLine returns a segment index, or -1,
		/// and fills join_point. On success the join point becomes a new eAdded end point, carrying
		/// a crossing record in search_point.
		/// </summary>
		public void JoinToFaultLine()
		{
			for (int i = 0; i < Count; i++)
			{
				var faultline = this[i];
				// A line with fewer than two points has no end segment to extend.
				if (faultline.Count < 2)
				{
					continue;
				}
				FaultPoint p = faultline[0];
				FaultPoint other_p = faultline[1];
				
				// An eAdded end was made by an earlier join, so calling this again does not extend
				// that end again. The check is made once, before the scan over other lines.
				if (p.type != FaultPoint.TYPE.eAdded)
				{
					for (int j = 0; j < Count; j++)
					{
						var other_faultline = this[j];
						if (other_faultline == faultline)
						{
							continue;
						}
						Point join_point = new Point();
						int join_segment_index = other_faultline.JoinToFaultLine(p, other_p, ref join_point);
						if (join_segment_index != -1)
						{
							FaultPoint fp = new FaultPoint(join_point.X, join_point.Y, FaultPoint.TYPE.eAdded);
							// Inserting at 0 shifts every existing index by one, so the record
							// uses 0..1 for the new first segment.
							faultline.Insert(0, fp);
							
							FaultLineAndFaultLine faultlineandfaultline = new FaultLineAndFaultLine(join_point.X, join_point.Y);
							faultlineandfaultline.faultline = faultline;
							faultlineandfaultline.start = 0;
							faultlineandfaultline.end = 1;
							faultlineandfaultline.other_faultline = other_faultline;
							faultlineandfaultline.other_start = join_segment_index;
							faultlineandfaultline.other_end = join_segment_index + 1;
							fp.search_point = faultlineandfaultline;
							
						}
					}
				}
				
				// The tail end is handled the same way: p is the last point and other_p the one
				// before it.
				p = faultline[faultline.Count - 1];
				other_p = faultline[faultline.Count - 2];
				if (p.type != FaultPoint.TYPE.eAdded)
				{
					for (int j = 0; j < Count; j++)
					{
						var other_faultline = this[j];
						if (other_faultline == faultline)
						{
							continue;
						}
						Point join_point = new Point();
						int join_segment_index = other_faultline.JoinToFaultLine(p, other_p, ref join_point);
						if (join_segment_index != -1)
						{
							FaultPoint fp = new FaultPoint(join_point.X, join_point.Y, FaultPoint.TYPE.eAdded);
							faultline.Add(fp);
							
							FaultLineAndFaultLine faultlineandfaultline = new FaultLineAndFaultLine(join_point.X, join_point.Y);
							faultlineandfaultline.faultline = faultline;
							// After Add the new point is at Count-1, so the new last segment is
							// Count-2..Count-1.
							faultlineandfaultline.start = faultline.Count - 2;
							faultlineandfaultline.end = faultline.Count - 1;
							faultlineandfaultline.other_faultline = other_faultline;
							faultlineandfaultline.other_start = join_segment_index;
							faultlineandfaultline.other_end = join_segment_index + 1;
							fp.search_point = faultlineandfaultline;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first line with a matching id, or null. Load can create several lines with
		/// one id, and only the first of them is found here.
		/// </summary>
		public FaultLine GetFaultLineByID(int id)
		{
			for (int i = 0; i < Count; i++)
			{
				var faultline = this[i];
				if (faultline.id == id)
				{
					return faultline;
				}
			}
			return null;
		}
		/// <summary>
		/// 断层线相交检测
		/// </summary>
		/// <param name="p1">p1,p2为断层线两点</param>
		/// <param name="p2"></param>
		/// <returns></returns>
		public bool IsCross(Point p1, Point p2)
		{
			for (int i = 0; i < Count; i++)
			{
				var faultline = this[i];
				int index = faultline.IsCross(p1, p2);
				if (index != -1)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Both lists are reset to null and are allocated together on the first hit, so the result
		/// is true only if both are filled. Entries are parallel: fault_index_list[n] is a line's
		/// index in this list, and point_index_list[n] is the start of the crossed segment on that
		/// line.
		/// </summary>
		public bool IsCross(Point p1, Point p2, ref List<int> fault_index_list, ref List<int> point_index_list)
		{
			fault_index_list = null;
			point_index_list = null;
			for (int i = 0; i < Count; i++)
			{
				var faultline = this[i];
				int index = faultline.IsCross(p1, p2);
				if (index != -1)
				{
					if (fault_index_list == null)
					{
						fault_index_list = new List<int>();
						point_index_list = new List<int>();
					}
					fault_index_list.Add(i);
					point_index_list.Add(index);
				}
			}
			return fault_index_list != null;
		}
		
		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g"></param>
		/// <param name="matrix"></param>
		public void Draw(Graphics g, TransformMatrix matrix)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].Draw(g, matrix);
			}
		}
		/// <summary>
		/// 装载
		/// </summary>
		/// <param name="datatable"></param>
		public void Load(DataTable datatable)
		{
			// 读取数据到断层线结构数组
			if (datatable != null)
			{
				// Rows with the same 线ID, one after another, form one line. A 线ID that comes back
				// later starts a new line with the same id. Every line loaded here is given the
				// ReverseFault type.
				var id = -1;
				FaultLine faultline = null;
				for (int i = 0; i < datatable.Rows.Count; i++)
				{
					// Cells are converted through ToString and Parse, so a missing or non-numeric
					// value throws.
					int value = int.Parse(datatable.Rows[i]["线ID"].ToString());
					double x = double.Parse(datatable.Rows[i]["横坐标"].ToString());
					double y = double.Parse(datatable.Rows[i]["纵坐标"].ToString());
					if (id != value)
					{
						id = value;
						faultline = new FaultLine(this, id, FaultLine.FaultType.ReverseFault);
						this.Add(faultline);
					}
					faultline.Add(new FaultPoint(x, y));
				}
			}
		}
		
		/// <summary>
		/// 获取断层线的整体极限
		/// </summary>
		/// <param name="source_x_min"></param>
		/// <param name="source_x_max"></param>
		/// <param name="source_y_min"></param>
		/// <param name="source_y_max"></param>
		public void GetRange(out double source_x_min, out double source_x_max,out double source_y_min, out double source_y_max)
		{
			// The bounds start at opposite extremes so the first point sets all four. Points (1,5)
			// and (3,2) give x 1..3 and y 2..5. With no points, min stays above max.
			source_x_min = double.MaxValue;
			source_x_max = double.MinValue;
			source_y_min = double.MaxValue;
			source_y_max = double.MinValue;
			for (int i = 0; i < Count; i++)
			{
				var fl = this[i];
				for (int j = 0; j < fl.Count; j++)
				{
					var p = fl[j];
					if (source_x_min > p.X)
					{
						source_x_min = p.X;
					}
					if (source_x_max < p.X)
					{
						source_x_max = p.X;
					}
					if (source_y_min > p.Y)
					{
						source_y_min = p.Y;
					}
					if (source_y_max < p.Y)
					{
						source_y_max = p.Y;
					}
				}
			}
		}
		
		/// <summary>
		/// 装载
		/// </summary>
		/// <param name="filename"></param>
		public static DataTable Load(string filename)
		{
			// Each line is split on space, comma or tab into at most three parts: x, y, and then
			// the line id. "10.5,20.0,3" gives x 10.5, y 20.0 and id 3. Reading stops at the end
			// of the file or at the first empty line.
			DataTable table = new DataTable();

			DataColumn col = new DataColumn("线ID", System.Type.GetType("System.Int32"));
			table.Columns.Add(col);

			col = new DataColumn("横坐标", System.Type.GetType("System.Double"));
			table.Columns.Add(col);

			col = new DataColumn("纵坐标", System.Type.GetType("System.Double"));
			table.Columns.Add(col);

			StreamReader sr = new StreamReader(filename);
			string tmp = sr.ReadLine();
			while (tmp != null && tmp.Length != 0)
			{
				string splitchar = " ,\t";
				char[] separator = splitchar.ToCharArray();
				string[] strs = tmp.Split(separator, 3);

				int line_id = int.Parse(strs[2]);
				DataRow row = table.NewRow();
				row["线ID"] = line_id;
				// x and y are stored as strings in Double columns, and the DataTable converts
				// them.
				row["横坐标"] = strs[0];
				row["纵坐标"] = strs[1];
				table.Rows.Add(row);
				tmp = sr.ReadLine();
			}
			sr.Close();
			return table;
		}
	}
}
