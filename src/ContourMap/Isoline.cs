/*
 * One contour level: an elevation together with its SubIsoline pieces, a pen for lines and a brush
 * for fill. Pieces are added one at a time and read back by index. Dispose disposes every piece
 * and the pen and brush, and clears the Isolines reference without disposing it.
 * ReduceControlPoint passes the same factor to each piece.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brush = Utilities.Drawing.Brush;
using SolidBrush = Utilities.Drawing.SolidBrush;
using Pen = Utilities.Drawing.Pen;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 等值线
	/// elevation : 等值线高程
	/// </summary>
	[global::System.Serializable]
	public class Isoline : Utilities.Dispose.ResourceDispose
	{
		#region Dispose
		[NonSerialized]
		bool disposed2 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed2)
				return;
			if (disposing)
			{
				isolines = null;
				if (SubIsolineList != null)
				{
					foreach (var p in SubIsolineList)
					{
						p.Dispose();
					}
					SubIsolineList.Clear();
					SubIsolineList = null;
				}
				if (pen != null)
				{
					pen.Dispose();
					pen = null;
				}
				if (brush != null)
				{
					brush.Dispose();
					brush = null;
				}
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		#endregion
		
		public Isolines isolines;
		public double elevation;
		public List<SubIsoline> SubIsolineList;
		public bool IsNoteVisible = true;
		public Pen pen = new Pen();
		public Brush brush = new SolidBrush(Color.Black);
		public Isoline(Isolines isolines, double elevation)
		{
			this.isolines = isolines;
			this.elevation = elevation;
			this.SubIsolineList = new List<SubIsoline>();
		}
		public void AddSubIsoline(SubIsoline subisoline)
		{
			SubIsolineList.Add(subisoline);
		}
		/// <summary>
		/// 获取等值线数量
		/// </summary>
		/// <returns></returns>
		public int GetSubIsolineCount()
		{
			return SubIsolineList.Count;
		}
		/// <summary>
		/// 得到index为序号等值线
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public SubIsoline GetSubIsoline(int index)
		{
			// An index outside 0..count-1 gives null rather than throwing.
			if (index >= 0 && index < GetSubIsolineCount())
			{
				return SubIsolineList[index];
			}
			return null;
		}

		/// <summary>
		/// Only a SolidBrush can be recoloured; for any other brush type this does nothing.
		/// </summary>
		public void SetFillBrushColor(Color clr)
		{
			SolidBrush p = brush as SolidBrush;
			if (p != null)
			{
				p.Color = clr;
			}
		}
		public void SetLineColor(Color clr)
		{
			pen.Color= clr;
		}

		public void ReduceControlPoint(int factor)
		{
			for (var i = 0; i < SubIsolineList.Count; i++)
			{
				var p = SubIsolineList[i];
				p.ReduceControlPoint(factor);
			}
		}
	}
}
