/*
 * Keeps display settings for annotations tied to a set of isolines: decimal places, font, text
 * colour, visibility and spacing. Font and colour are filled in on first read, and changing
 * visibility or spacing sets auto_link_note_changed. Clone copies the settings, and Dispose
 * releases the font.
 */
using System;
using System.Drawing;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 关联注记
	/// </summary>
	[Serializable()]
	public class LinkNotes : ResourceDispose
	{
		public Isolines isolines;

		public LinkNotes(Isolines isolines)
		{
			this.isolines = isolines;
		}

		/// <summary>
		/// Does nothing; no state is reset.
		/// </summary>
		public void Clear()
		{
		}

		/// <summary>
		/// 关联注记十进制位数格式
		/// </summary>
		protected int link_note_decimal_precision_format = 1;

		public int LinkNoteDecimalPrecisionFormat
		{
			get { return link_note_decimal_precision_format; }
			set { link_note_decimal_precision_format = value; }
		}
		#region 字体及颜色

		/// <summary>
		/// 关联注记字体
		/// </summary>
		protected Font link_note_font = null;

		public Font LinkNoteFont
		{
			get
			{
				// Created on first read, so a clone or dispose before any read sees null, and the
				// next read builds a new 10-point bold font.
				if (link_note_font == null) { link_note_font = new Font("宋体", 10, FontStyle.Bold); }
				return link_note_font;
			}
			set { link_note_font = value; }
		}
		/// <summary>
		/// 关联注记文本颜色
		/// </summary>
		protected Color link_note_font_color;

		public Color LinkNoteFontColor
		{
			get
			{
				// An unset Color is Empty, so the first read fixes it to black; assigning
				// Color.Empty also reads back as black.
				if (link_note_font_color.IsEmpty) { link_note_font_color = Color.Black; }
				return link_note_font_color;
			}
			set { link_note_font_color = value; }
		}
		/// <summary>
		/// 绘制关联注记
		/// </summary>
		protected bool is_link_note_visible = false;

		public bool IsLinkNoteVisible
		{
			get { return is_link_note_visible; }
			// The flag is set on every assignment, even when the value does not change.
			set { is_link_note_visible = value; auto_link_note_changed = true; }
		}
		/// <summary>
		/// 关联注记间隔距离
		/// </summary>
		protected double link_note_interval = 1000;

		public double LinkNoteInterval
		{
			get { return link_note_interval; }
			set { link_note_interval = value; auto_link_note_changed = true; }
		}
		#endregion
		/// <summary>
		/// 自动计算关联注记间隔距离
		/// </summary>
		public bool auto_link_note_changed = false;

		/// <summary>
		/// The clone gets its own copy of the font, so disposing either instance leaves the other's
		/// font usable. auto_link_note_changed is not copied.
		/// </summary>
		public LinkNotes Clone()
		{
			// The clone shares the same isolines object.
			LinkNotes ln = new LinkNotes(this.isolines);
			ln.link_note_decimal_precision_format = this.link_note_decimal_precision_format;
			ln.link_note_font = (Font)this.link_note_font?.Clone();
			ln.link_note_font_color = this.link_note_font_color;
			ln.is_link_note_visible = this.is_link_note_visible;
			ln.link_note_interval = this.link_note_interval;
			return ln;
		}
		/// <summary>
		/// 释放资源。
		/// </summary>
		/// <param name="disposing"></param>
		[NonSerialized]
		private bool disposed2 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;
			// The font is disposed and the isolines reference dropped; isolines itself is not
			// disposed here.
			if (disposing)
			{
				this.isolines = null;
				if (this.link_note_font != null)
				{
					this.link_note_font.Dispose();
					this.link_note_font = null;
				}
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
	}
}
