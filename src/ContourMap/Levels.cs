/*
 * Holds the contour levels for an isoline set and the border lines of a grid. Levels is a list of
 * Level objects whose range and step default lazily to the elevation statistics of the owning
 * Isolines gridding. It regenerates its entries through AutoGetLevels or CustomGetLevels, and both
 * funnel into Create. Each generation sets the three public changed flags so that consumers can
 * tell what must be redrawn. Apply copies range, gradient and per-level pens and brushes from
 * another collection. BorderLines filters its segments by a point test.
 */
namespace ContourMap
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Utilities.Drawing;
	using Utilities.Dispose;
	using Utilities.Geometry;

	/// <summary>
	/// List of Isoline.Levels
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Levels : List<Level>, IDisposable
	{
		protected Isolines isolines;

		/// <summary>
		/// Set to true by every generation and by Apply and never cleared here, so whoever consumes
		/// the flags must reset them.
		/// </summary>
		public bool levels_array_changed = true;

		public bool levels_pen_changed = true;

		public bool levels_brush_changed = true;

		/// <summary>
		/// One pen instance that Create gives to every generated Level, so changing its properties
		/// affects all levels at once.
		/// </summary>
		protected Utilities.Drawing.Pen pen = new Utilities.Drawing.Pen();
		
		[Browsable(false)]
		public new int Capacity
		{
			get
			{
				return base.Capacity;
			}
			set
			{
				base.Capacity = value;
			}
		}

		[Browsable(false)]
		public new int Count
		{
			get
			{
				return base.Count;
			}
		}

		[Category("等值线属性")]
		[DisplayName("画笔")]
		public Utilities.Drawing.Pen Pen
		{
			get
			{
				return pen;
			}
			set
			{
				pen = value;

				// Assigns the same pen reference to each existing level rather than a copy.
				for(int i = 0; i < Count; i++)
				{
					this[i].Pen = pen;
				}
			}
		}

		/// <summary>
		/// double.MinValue marks the value as not yet set; the getter then fills it from the
		/// gridding on first read.
		/// </summary>
		protected double min_value = double.MinValue;

		[DisplayName("最小值")]
		[Category("等值线数值")]
		public double MinValue
		{
			get
			{
				if(min_value == double.MinValue)
				{
					min_value = GetDefaultMinValue();
				}

				return min_value;
			}
			set
			{
				min_value = value;
			}
		}

		protected double max_value = double.MinValue;

		[Category("等值线数值")]
		[DisplayName("最大值")]
		public double MaxValue
		{
			get
			{
				if(max_value == double.MinValue)
				{
					max_value = GetDefaultMaxValue();
				}

				return max_value;
			}
			set
			{
				max_value = value;
			}
		}

		protected double interval_value = double.MinValue;

		[Category("等值线数值")]
		[DisplayName("间隔")]
		public double IntervalValue
		{
			get
			{
				if(interval_value == double.MinValue)
				{
					interval_value = GetDefaultIntervalValue();
				}

				return interval_value;
			}
			set
			{
				interval_value = value;
			}
		}

		protected Utilities.Color.GradientColor gradient_color = null;

		[DisplayName("渐变颜色填充")]
		[Category("等值线填充")]
		public Utilities.Color.GradientColor GradientColor
		{
			get
			{
				if(gradient_color == null)
				{
					// The default gradient runs from green at 0 through yellow at 0.5 to red at 1.
					gradient_color = new Utilities.Color.GradientColor();
					gradient_color.Add(new Utilities.Color.InterpolationColor(Color.FromArgb(255, 0, 255, 0), 0.0f));
					gradient_color.Add(new Utilities.Color.InterpolationColor(Color.FromArgb(255, 255, 255, 0), 0.5f));
					gradient_color.Add(new Utilities.Color.InterpolationColor(Color.FromArgb(255, 255, 0, 0), 1.0f));
				}

				return gradient_color;
			}
			set
			{
				if(gradient_color == value)
				{
					return;
				}
				gradient_color = value;
			}
		}
		
		public Levels(Isolines isolines) : base()
		{
			this.isolines = isolines;
		}

		[NonSerialized]
		private bool disposed = false;

		~Levels()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposed)
			{
				return;
			}

			if(disposing)
			{
				// Only references are released; the levels list itself is not cleared.
				isolines = null;

				if(gradient_color != null)
				{
					gradient_color.Clear();
					gradient_color = null;
				}

				if(pen != null)
				{
					pen.Dispose();
					pen = null;
				}
			}

			disposed = true;
		}

		private double GetDefaultMinValue()
		{
			return isolines.GriddingGeometrization.ElevationMinValue;
		}

		private double GetDefaultMaxValue()
		{
			return isolines.GriddingGeometrization.ElevationMaxValue;
		}

		private double GetDefaultIntervalValue()
		{
			// No lower bound is applied here, unlike AutoGetLevels, so a range of zero gives an
			// interval of 0.
			return Math.Ceiling((GetDefaultMaxValue() - GetDefaultMinValue()) / isolines.GriddingGeometrization.LevelCount);
		}

		public void SetDefaultValue()
		{
			MinValue = GetDefaultMinValue();
			MaxValue = GetDefaultMaxValue();
			IntervalValue = GetDefaultIntervalValue();
		}

		private Level GetLevelByElevation(double elevation)
		{
			for(int i = 0;i < Count;i ++)
			{
				if(this[i].Elevation == elevation)
				{
					return this[i];
				}
			}

			return null;
		}

		public void AutoGetLevels()
		{
			levels_array_changed = true;
			levels_pen_changed = true;
			levels_brush_changed = true;

			double min = isolines.GriddingGeometrization.ElevationMinValue;
			double max = isolines.GriddingGeometrization.ElevationMaxValue;

			// Ceiling makes the interval a whole number; e.g. range 0..95 with 10 levels gives
			// 9.5, rounded up to 10. When the range is smaller than the level count, a zero range
			// included, the interval is 1.
			IntervalValue = Math.Max(1, Math.Ceiling((max - min) / isolines.GriddingGeometrization.LevelCount));

			List<double> elevation_list = new List<double>();
			// The start value truncates min / IntervalValue toward zero: with min 23 and interval
			// 10 it starts at 20, and with min -23 it starts at -20, which is above min. The upper
			// bound is the MaxValue property, which keeps any earlier value or reads the gridding
			// default, rather than the local max.
			for(var i = (int)(min / IntervalValue) * IntervalValue;i <= MaxValue; i += IntervalValue)
			{
				elevation_list.Add(i);
			}

			Create(elevation_list.ToArray());

			// With at least two levels the range snaps to the generated values, for example 20 and
			// 90. Otherwise it falls back to the raw gridding extremes.
			if(elevation_list.Count > 1)
			{
				MinValue = elevation_list[0];
				MaxValue = elevation_list[elevation_list.Count - 1];
			}
			else
			{
				MinValue = isolines.GriddingGeometrization.ElevationMinValue;
				MaxValue = isolines.GriddingGeometrization.ElevationMaxValue;
			}
		}

		/// <summary>
		/// The stored MinValue, MaxValue and IntervalValue become exactly the arguments even if no
		/// level results.
		/// </summary>
		public void CustomGetLevels(double min, double max, double interval)
		{
			levels_array_changed = levels_pen_changed = levels_brush_changed = true;
			MinValue = min;
			MaxValue = max;
			IntervalValue = interval;

			List<double> elevation_list = new List<double>();
			// The step is added repeatedly, so floating-point drift can drop or add the final
			// level near max; a zero or negative interval gives no levels.
			for(var i = min; i <= max && interval > 0; i += interval)
			{
				elevation_list.Add(i);
			}

			Create(elevation_list.ToArray());
		}

		private void Create(double[] elevation_array)
		{
			// Existing levels are discarded, so any custom pen or brush set on them is lost.
			Clear();

			for(var i = 0; i < elevation_array.Length; i++)
			{
				double elevation = elevation_array[i];

				Level l = new Level(elevation);
				l.Pen = pen;

				Add(l);
			}
		}

		public Levels Clone()
		{
			// The copy holds the same Level objects, not copies, so edits to a level's pen or
			// brush show in both collections. Only the gradient is cloned.
			Levels levels = new Levels(isolines);

			for(int i = 0; i < Count; i++)
			{
				levels.Add(this[i]);
			}

			levels.MinValue = MinValue;
			levels.MaxValue = MaxValue;
			levels.IntervalValue = IntervalValue;

			levels.GradientColor = GradientColor.Clone();

			return levels;
		}

		public bool Equals(Levels levels)
		{
			// The range, interval and gradient are compared, but the level entries are not. A null
			// argument throws.
			return !(levels.MinValue != MinValue || levels.MaxValue != MaxValue || levels.IntervalValue != IntervalValue || !levels.GradientColor.Equals(GradientColor));
		}

		public void UpdateColors()
		{
			for(int i = 0; i < Count; i++)
			{
				// The position runs from 0 up to (Count-1)/Count and never reaches 1. With 4
				// levels it is 0, 0.25, 0.5 and 0.75.
				float f = (float)i / Count;

				if(this[i].Brush != null)
				{
					Utilities.Drawing.SolidBrush brush = this[i].Brush as Utilities.Drawing.SolidBrush;
					if(brush != null)
					{
						// Only SolidBrush brushes are recoloured in place; other brush types keep
						// their colour.
						brush.Color = GradientColor.InterpolateColor(f);
					}
				}
			}
		}

		public void Apply(Levels other)
		{
			//Level
			if(MinValue != other.MinValue || MaxValue != other.MaxValue || IntervalValue != other.IntervalValue)
			{
				MinValue = other.MinValue;
				MaxValue = other.MaxValue;
				IntervalValue = other.IntervalValue;

				// This rebuilds the levels with the shared pen and new black brushes before the
				// per-level copy below.
				CustomGetLevels(MinValue, MaxValue,IntervalValue);

				levels_array_changed = true;
			}

			//GradientColors
			if(!GradientColor.Equals(other.GradientColor))
			{
				GradientColor = other.GradientColor.Clone();
				// The recoloured brushes are then replaced by the per-level copy below for every
				// index that other also has.
				UpdateColors();
			}

			//Colors
			for(int i = 0; i < Count && i < other.Count;i ++)
			{
				Level level = this[i];

				level.Pen = other[i].Pen;
				level.Brush = other[i].Brush;

				levels_pen_changed = levels_brush_changed = true;
			}
		}
	}

	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Level
	{
		/// <summary>
		/// This field is set only by the Isoline constructor and stays null for levels built from a
		/// bare elevation.
		/// </summary>
		public Isoline isoline;

		protected double elevation;

		public double Elevation
		{
			get
			{
				return elevation;
			}
		}

		protected Utilities.Drawing.Pen pen = new Utilities.Drawing.Pen();

		public Utilities.Drawing.Pen Pen
		{
			get
			{
				return pen;
			}
			set
			{
				pen = value;
			}
		}

		protected Utilities.Drawing.Brush brush = new Utilities.Drawing.SolidBrush(Color.Black);

		public Utilities.Drawing.Brush Brush
		{
			get
			{
				return brush;
			}
			set
			{
				brush = value;
			}
		}

		public Level(Isoline isoline)
		{
			this.isoline = isoline;
			// The elevation is read once, so later changes to the isoline's elevation are not
			// reflected.
			elevation = this.isoline.elevation;
		}

		public Level(double elevation)
		{
			this.elevation = elevation;
		}
		
		public override string ToString()
		{
			// The value is shown with nine decimal places, for example 12.5 as 12.500000000.
			return (string.Format("{0:F9}", elevation));
		}
	}

	[Serializable]
	public class BorderLines : List<BorderLine2>, IDisposable
	{
		[NonSerialized] 
		private bool disposed = false;

		public GridGeometrization grid_geometrization;

		public BorderLines(GridGeometrization grid_geometrization)
		{
			this.grid_geometrization = grid_geometrization;
		}

		~BorderLines()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposed)
			{
				return;
			}

			if(disposing)
			{
				grid_geometrization = null;
				// Only the list is emptied; the segments are not disposed.
				Clear();
			}

			disposed = true;
		}

		public List<BorderLine2> PointInBorderLine(Point pt)
		{
			List<BorderLine2> border_line = new List<BorderLine2>();

			for(int i = 0; i < Count; i++)
			{
				BorderLine2 b = this[i];

				// A segment is kept only when the value from Lines.GetValueFromLine for the point
				// and the segment's end points is exactly zero. If none match, the result is an
				// empty list.
				if(Lines.GetValueFromLine(pt, b.GetStartPoint(), b.GetEndPoint()) == 0)
				{
					border_line.Add(b);
				}
			}

			return border_line;
		}
	}
}
