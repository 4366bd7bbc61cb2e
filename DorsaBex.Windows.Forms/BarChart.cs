using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorsaBex.IMan.Windows.Forms
{
	/// <summary>
	/// Draws one bar per DataSource entry with its key under it. Bars whose key is in Selected
	/// are drawn in SelectedColor, the others in ForeColor.
	/// </summary>
	public class BarChart : Control
	{
		private Dictionary<string, uint> m_data_source;
		private List<string> m_selected;

		public int ColumnWidth = 20;
		public int ColumnMargin = 3;
		public bool AutoScaleHeight;
		public Color SelectedColor = Color.Green;

		public Dictionary<string, uint> DataSource
		{
			get { return m_data_source; }
			set { m_data_source = value; RefreshData(); }
		}

		public List<string> Selected
		{
			get { return m_selected; }
			set { m_selected = value; RefreshData(); }
		}

		public void RefreshData()
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_data_source == null || m_data_source.Count == 0)
			{
				return;
			}

			int text_height = (int)e.Graphics.MeasureString("0", Font).Height;
			int area_height = ClientSize.Height - text_height;
			// Columns narrow down so that all of them fit the control's width.
			int width = Math.Min(ColumnWidth, ClientSize.Width / m_data_source.Count - ColumnMargin);
			uint max = 1;
			foreach (uint value in m_data_source.Values)
			{
				max = Math.Max(max, value);
			}

			int x = ColumnMargin;
			foreach (KeyValuePair<string, uint> column in m_data_source)
			{
				int height = AutoScaleHeight ? (int)(column.Value * area_height / max) : (int)Math.Min(column.Value, (uint)area_height);
				bool selected = m_selected != null && m_selected.Contains(column.Key);
				using (Brush brush = new SolidBrush(selected ? SelectedColor : ForeColor))
				{
					e.Graphics.FillRectangle(brush, x, area_height - height, width, height);
					e.Graphics.DrawString(column.Key, Font, brush, x, area_height);
				}
				x += width + ColumnMargin;
			}
		}
	}
}
