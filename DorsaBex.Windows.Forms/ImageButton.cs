using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace DorsaBex.Windows.Forms
{
	/// <summary>
	/// This class is an image button control.  You can set a picture to be the backgroun or
	/// foreground of the control via the BackgroundImage and ForegroundImage respectivly.
	/// If you set a foreground image, switching between background and foreground will allow
	/// to have an animation effect when the button is clicked.  You can also set the background image
	/// to a transparent image and recieve the effect of a highlighted rectangle.
	/// </summary>
	public class ImageButton : Control
	{	
		/// <summary>
		/// Horizontal alignments
		/// </summary>
		public enum HorizontalAlignment
		{
			Left, Center, Right
		}
		
		/// <summary>
		/// The Vertical alignments
		/// </summary>
		public enum VerticalAlignment
		{
			Top, Center, Bottom
		}
		
		/// <summary>
		/// Graphics object to draw to
		/// </summary>
		private Graphics Graphics {
			get {
				if (m_buff_bitmap == null) {
					m_buff_bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
				}
				
				// Each get returns a new Graphics on the shared buffer bitmap, and the caller must
				// dispose it. The bitmap is created lazily at the current client size if no resize
				// has made one yet.
				return Graphics.FromImage(m_buff_bitmap);
			}
		}
		
		/// <summary>
		/// The color of the highlight
		/// </summary>
		Color m_background_brush_color = Color.White;
		
		/// <summary>
		/// Transparency attributes
		/// </summary>
		ImageAttributes m_transparency_attrs = new ImageAttributes();
		
		#region Graphics Buffer
		private Bitmap m_buff_bitmap;
		private Brush m_background_brush;
		#endregion
		
		#region Image Controls
		// Determines whether the image will be scaled or not
		private bool m_image_scaling;
		
		// Background nad Foreground images
		private Image m_background_image;
		private Image m_foreground_image;
		
		// Rectangles determining size and location of images
		private Rectangle m_highlight_rect = new Rectangle();
		private Rectangle m_destination_bgimage_rect = new Rectangle();
		private Rectangle m_destination_fgimage_rect = new Rectangle();
		
		// Determines whether the foreground or background image should be displayed
		private bool m_is_pushed;
		#endregion
		#region Text Caption
		private Color m_border_color = Color.Black;
		private List<Pair<String, Rectangle>> m_caption_text = new List<Pair<String, Rectangle>>();
		private Rectangle m_caption_rect = new Rectangle();
		
		// Horizontal text alignment
		private HorizontalAlignment m_horizontal_text_alignment;
		
		// Horizontal image alignment
		private HorizontalAlignment m_horizontal_image_alignment = HorizontalAlignment.Center;
		
		// Vertical text alignement
		private VerticalAlignment m_vertical_text_alignment;
		
		// Vertical image alignement
		private VerticalAlignment m_vertical_image_alignment = VerticalAlignment.Center;
		#endregion
		#region Control Attibutes
		/// <summary>
		/// Constructor
		/// </summary>
		public ImageButton()
		{	
			// Set the size of the control
			Size = new Size(150, 50);
			
			// Add a white transparent color key
			m_transparency_attrs.SetColorKey(Color.White, Color.White);
			
			// Set the pushed state
			IsPushed = false;
			
			// Set the background brush
			HighlightColor = Color.LightBlue;
		}
		
		/// <summary>
		/// Boolean to determine whether or not to scale the image
		/// </summary>
		public bool ImageScaling {
			get { return m_image_scaling; }
			set {
				m_image_scaling = value;
				Invalidate();
			}
		}
		
		/// <summary>
		///  Background Image
		/// </summary>
		[DefaultValue(null)]
		public Image BackgroundImage {
			get { return m_background_image; }
			set {
				m_background_image = value;
				
				CalculateImageRectangles();
				
				Invalidate();
			}
		}
		
		/// <summary>
		/// Foreground Image
		/// </summary>
		[DefaultValue(null)]
		public Image ForegroundImage {
			get { return m_foreground_image; }
			set {
				m_foreground_image = value;
				
				CalculateImageRectangles();
				
				Invalidate();
			}
		}
		
		/// <summary>
		/// Border Color
		/// </summary>
		public Color BorderColor {
			get { return m_border_color; }
			set {
				m_border_color = value;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Background Brush
		/// </summary>
		public Color HighlightColor {
			get { return m_background_brush_color; }
			set {
				// Color.Transparent is replaced with white, so the highlight fill always paints
				// something visible.
				if (m_background_brush != null) {
					m_background_brush.Dispose();
				}
				if (value == Color.Transparent) {
					m_background_brush_color = Color.White;
					m_background_brush = new SolidBrush(Color.White);
				} else {
					m_background_brush_color = value;
					m_background_brush = new SolidBrush(value);
				}
				
				Invalidate();
			}
		}
		
		/// <summary>
		/// Determines whether the button is pushed or not
		/// </summary>
		public bool IsPushed {
			get { return m_is_pushed; }
			set {
				m_is_pushed = value;
				
				Invalidate();
			}
		}
		
		/// <summary>
		/// Font
		/// </summary>
		public override Font Font {
			get {
				return base.Font;
			}
			
			set {
				base.Font = value;
				
				CalculateTextRectangle();
				
				Invalidate();
			}
		}

        /// <summary>
        ///  Text to be writen on the button it can be split in two lines using the <code>\\n</code>
        /// </summary>
        public override string Text
        {
            get
            {
                StringBuilder text = new StringBuilder();

                if (m_caption_text.Count < 1)
                {
                    return "";
                }
                
                text.Append(m_caption_text[0].First);
                
                for (int i = 1; i < m_caption_text.Count; ++i)
                {
                    // Rejoins the lines with the same two-character delimiter the setter splits
                    // on, so setting Text to this result rebuilds the same lines.
                    text.Append("\\n" + m_caption_text[i].First);
                }

                return text.ToString();
            }
            set
            {
            	m_caption_text.Clear();

            	if (value == null) {
            		return;
            	}

                // split the string into daughter strings using the delimiter \\n
                string[] strings = Regex.Split(value, @"\\n");

                foreach (string str in strings) {
                    // Empty segments are dropped, so "a\\n\\nb" reads back from Text as "a\\nb".
                    // Text set to null or "" leaves no lines, and the getter then returns "".
                    if (str.Length < 1) {
                        continue;
                    }

                    m_caption_text.Add(new Pair<String, Rectangle>(str, new Rectangle()));
                }

        		// Line layout depends on m_highlight_rect, which only CalculateImageRectangles
        		// sets. If text is set before the first resize, the highlight is still empty and
        		// every line falls into the no-alignment branches.
        		CalculateTextRectangle();
        		Invalidate();
            }
        }
        
        /// <summary>
        /// Horizontal alignment of the text
        /// </summary>
        public HorizontalAlignment TextHorizontalAlign {
        	get { return m_horizontal_text_alignment; }
        	set {
        		m_horizontal_text_alignment = value;
        		
        		CalculateTextRectangle();
        		Invalidate();
        	}
        }
        
        /// <summary>
        /// Horizontal alignment of the image
        /// </summary>
        public HorizontalAlignment ImageHorizontalAlign {
        	get { return m_horizontal_image_alignment; }
        	set {
        		m_horizontal_image_alignment = value;
        		
        		CalculateImageRectangles();
        		Invalidate();
        	}
        }
        
        /// <summary>
        /// Vertical alignment of the text
        /// </summary>
        public VerticalAlignment TextVerticalAlign {
        	get { return m_vertical_text_alignment; }
        	set {
        		m_vertical_text_alignment = value;
        		
        		CalculateTextRectangle();
        		Invalidate();
        	}
        }
        
        /// <summary>
        /// Vertical alignment of the image
        /// </summary>
        public VerticalAlignment ImageVerticalAlign {
        	get { return m_vertical_image_alignment; }
        	set {
        		m_vertical_image_alignment = value;
        		
        		CalculateImageRectangles();
        		Invalidate();
        	}
        }
        #endregion
        #region Render

        private Color BackgroundImageColor(Image image)
        {
            Bitmap bmp = new Bitmap(image);
            return bmp.GetPixel(0, 0);
        }

        /// <summary>
        /// Event handler for the paint event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
        	Graphics g = Graphics;
            
            g.Clear(BackColor);
            
            // Highlight background
            if (m_background_brush != null) {
                m_background_brush.Dispose();
            }
            if (m_is_pushed && m_foreground_image == null) {
                m_background_brush = new SolidBrush(m_background_brush_color);
                g.FillRectangle(m_background_brush, m_highlight_rect);
            } else {
                m_background_brush = new SolidBrush(BackColor);
                g.Clear(BackColor);
            }
            
            // Draw foreground iamge
            if (m_is_pushed && m_foreground_image != null) {
            	
            	// Scale if asked to
            	if (ImageScaling) {
            		// Scaling maps the whole source image onto the destination rectangle. That
            		// rectangle only differs from the image size when the image was larger than
            		// the client area and got clamped.
            		g.DrawImage(m_foreground_image, m_destination_fgimage_rect, 0, 0, m_foreground_image.Width, m_foreground_image.Height, GraphicsUnit.Pixel, m_transparency_attrs);
            	} else {
            		// Without scaling, the source region equals the destination size, so the image
            		// is drawn 1:1. An oversized image is cropped to its top-left part.
            		g.DrawImage(m_foreground_image, m_destination_fgimage_rect, 0, 0, m_destination_fgimage_rect.Width, m_destination_fgimage_rect.Height, GraphicsUnit.Pixel, m_transparency_attrs);
            	}
            }
            
            // Draw background image
            else if (m_background_image != null) {
            	
            	// Scale if asked to
            	if (ImageScaling) {
            		g.DrawImage(m_background_image, m_destination_bgimage_rect, 0, 0, m_background_image.Width, m_background_image.Height, GraphicsUnit.Pixel, m_transparency_attrs);
            	} else {
            		g.DrawImage(m_background_image, m_destination_bgimage_rect, 0, 0, m_destination_bgimage_rect.Width, m_destination_bgimage_rect.Height, GraphicsUnit.Pixel, m_transparency_attrs);
            	}
            }
            
            // Draw caption
            if (m_caption_text.Count > 0) {
        		// Each line is drawn clipped to its own precomputed rectangle, so text changes
        		// need CalculateTextRectangle to run first.
        		Brush text_brush = new SolidBrush(ForeColor);
        		foreach (Pair<String, Rectangle> text in m_caption_text) {
        			g.DrawString(text.First, Font, text_brush, text.Second);
        		}
        		text_brush.Dispose();
        	}
            
            // Draw a border around the highlight area
            if (m_border_color != Color.Transparent) {
        		
	            Pen border_pen = new Pen(m_border_color);
	            if (m_is_pushed) {
	            	g.DrawRectangle(border_pen, m_highlight_rect);
	            }
	            
	            else {
	            	// Same one-pixel inset as the highlight rectangle, so the unpushed border
	            	// stays inside the client area.
	            	Rectangle border_rect = new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
	            	g.DrawRectangle(border_pen, border_rect);
	            }
	            border_pen.Dispose();
            }
            
            
            // All drawing goes to the off-screen bitmap first and is copied to the screen in a
            // single call. Together with the empty OnPaintBackground, this avoids flicker between
            // the erase and the redraw.
            e.Graphics.DrawImage(m_buff_bitmap, 0, 0);
            g.Dispose();
            
            base.OnPaint(e);
        }
        
        /// <summary>
        /// This method will determine the size and location of the text on the control
        /// </summary>
        private void CalculateTextRectangle() {
        	if (m_caption_text.Count < 1) {
        		return;
        	}
        	
        	// Get the graphics member to get the width and height of the text
        	Graphics g = Graphics;
        	
        	// Rectangle surrounding the text
        	m_caption_rect = new Rectangle(0, 0, 0, 0);
        	
        	// Iterate through the lines of text
        	int y = 0;
        	foreach (Pair<String, Rectangle> caption in m_caption_text) {
        		
	        	// Get the height and width of the text we want to try to fit
	        	SizeF stringSize = g.MeasureString(caption.First, Font);
	        	
	        	// Set the text portion rectangle
	        	caption.Second = new Rectangle(0, y, (int)stringSize.Width + 1, (int)stringSize.Height + 1);
	        	
	        	// Increment the Y value of the next line of text
	        	y += caption.Second.Height;
	        	
	        	// Set the caption bounding rectangle
	        	m_caption_rect.Height = Math.Max(caption.Second.Y + caption.Second.Height, m_caption_rect.Height);
	        	m_caption_rect.Width = Math.Max(caption.Second.Width, m_caption_rect.Width);
        	}
        	g.Dispose();
        	
        	
        	// Determine vertical alignment
        	if (m_caption_rect.Height < m_highlight_rect.Height) {
        		switch (TextVerticalAlign) {
        			case VerticalAlignment.Top:
        				m_caption_rect.Y = 0;
        				break;
        				
        			case VerticalAlignment.Center:
        				m_caption_rect.Y = (m_highlight_rect.Height - m_caption_rect.Height) / 2;
        				break;
        				
        			case VerticalAlignment.Bottom:
        				m_caption_rect.Y = m_highlight_rect.Height - m_caption_rect.Height;
        				break;
        		}
        	}
        	
        	// No vertical alignment needed
        	else {
        		// When the caption is at least as tall as the highlight, it is pinned and
        		// stretched to the highlight, so any alignment setting is ignored.
        		m_caption_rect.Y = m_highlight_rect.Y;
        		m_caption_rect.Height = m_highlight_rect.Height;
        	}
        	
        	
        	// Determine the horizontal alignment
        	if (m_caption_rect.Width < m_highlight_rect.Width) {
        		switch (TextHorizontalAlign) {
        			case HorizontalAlignment.Left:
        				m_caption_rect.X = 0;
        				break;
        				
        			case HorizontalAlignment.Center:
        				m_caption_rect.X = (m_highlight_rect.Width - m_caption_rect.Width) / 2;
        				break;
        				
        			case HorizontalAlignment.Right:
        				m_caption_rect.X = m_highlight_rect.Width - m_caption_rect.Width;
        				break;
        		}
        	}
        	
        	// No horizontal alignment needed
        	else {
        		// When the caption is at least as wide as the highlight, it is stretched to the
        		// highlight width. Each line is then aligned across that full width below.
        		m_caption_rect.X = m_highlight_rect.X;
        		m_caption_rect.Width = m_highlight_rect.Width;
        	}
        	
        	
        	
        	// Second pass: each line is aligned within the caption box and then shifted by the box
        	// origin to get client coordinates. For example, a 30-wide line, Center, box X 10 and
        	// width 50 gives X = 10 + (50 - 30) / 2 = 20.
        	foreach (Pair<String, Rectangle> caption in m_caption_text) {
        		// Copy the caption rectangle
        		Rectangle caption_rectangle = caption.Second;
        		
        		// Set the caption rectangle's alignment absolutely within the parent caption rectangle
        		switch(TextHorizontalAlign) {
        			case HorizontalAlignment.Left:
        				caption_rectangle.X = 0;
        				break;
        				
        			case HorizontalAlignment.Center:
        				caption_rectangle.X = (m_caption_rect.Width - caption_rectangle.Width) / 2;
        				break;
        				
        			case HorizontalAlignment.Right:
        				caption_rectangle.X = m_caption_rect.Width - caption_rectangle.Width;
        				break;
        		}
        		
        		// Set caption rectangle globals
        		caption_rectangle.X += m_caption_rect.X;
	        	caption_rectangle.Y += m_caption_rect.Y;
	        	
	        	caption.Second = caption_rectangle;
        	}
        }
        
        /// <summary>
        /// Calculates the rectangles to draw the image to with alignments
        /// </summary>
        private void CalculateImageRectangles() {
	        // Set the size of the destination rectangle for the background image
        	if (m_background_image != null) {
	        	// The destination starts at the image's own size and is only repositioned when it
	        	// fits inside the client area. When it does not fit, it is clamped to the client
	        	// size in that dimension.
	        	m_destination_bgimage_rect = new Rectangle(0, 0, m_background_image.Width, m_background_image.Height);
				
				// Determine vertical alignment
	        	if (m_destination_bgimage_rect.Height < ClientRectangle.Height) {
	        		switch (ImageVerticalAlign) {
	        			case VerticalAlignment.Top:
	        				m_destination_bgimage_rect.Y = 0;
	        				break;
	        				
	        			case VerticalAlignment.Center:
	        				m_destination_bgimage_rect.Y = (ClientRectangle.Height - m_destination_bgimage_rect.Height) / 2;
	        				break;
	        				
	        			case VerticalAlignment.Bottom:
	        				m_destination_bgimage_rect.Y = ClientRectangle.Height - m_destination_bgimage_rect.Height;
	        				break;
	        		}
	        	}
	        	
	        	// No vertical alignment needed
	        	else {
	        		m_destination_bgimage_rect.Y = ClientRectangle.Y;
					m_destination_bgimage_rect.Height = ClientRectangle.Height;
	        	}
				
				
				// Determine the horizontal alignment
				if (m_destination_bgimage_rect.Width < ClientRectangle.Width) {
	        		switch (ImageHorizontalAlign) {
	        			case HorizontalAlignment.Left:
	        				m_destination_bgimage_rect.X = 0;
	        				break;
	        				
	        			case HorizontalAlignment.Center:
	        				m_destination_bgimage_rect.X = (ClientRectangle.Width - m_destination_bgimage_rect.Width) / 2;
	        				break;
	        				
	        			case HorizontalAlignment.Right:
	        				m_destination_bgimage_rect.X = ClientRectangle.Width - m_destination_bgimage_rect.Width;
	        				break;
	        		}
	        	}
	        	
	        	// No horizontal alignment needed
	        	else {
	        		m_destination_bgimage_rect.X = ClientRectangle.X;
					m_destination_bgimage_rect.Width = ClientRectangle.Width;
	        	}
        	}
        	
        	// Set the size of the destination rectangle for the foreground image
        	if (m_foreground_image != null) {
        		m_destination_fgimage_rect = new Rectangle(0, 0, m_foreground_image.Width, m_foreground_image.Height);
	        	if (m_destination_fgimage_rect.Height < ClientRectangle.Height) {
	        		switch (ImageVerticalAlign) {
	        			case VerticalAlignment.Top:
	        				m_destination_fgimage_rect.Y = 0;
	        				break;
	        				
	        			case VerticalAlignment.Center:
	        				m_destination_fgimage_rect.Y = (ClientRectangle.Height - m_destination_fgimage_rect.Height) / 2;
	        				break;
	        				
	        			case VerticalAlignment.Bottom:
	        				m_destination_fgimage_rect.Y = ClientRectangle.Height - m_destination_fgimage_rect.Height;
	        				break;
	        		}
	        	}
	        	
	        	// No vertical alignment needed
	        	else {
	        		m_destination_fgimage_rect.Y = ClientRectangle.Y;
					m_destination_fgimage_rect.Height = ClientRectangle.Height;
	        	}
				
				
				// Determine the horizontal alignment
				if (m_destination_fgimage_rect.Width < ClientRectangle.Width) {
	        		switch (ImageHorizontalAlign) {
	        			case HorizontalAlignment.Left:
	        				m_destination_fgimage_rect.X = 0;
	        				break;
	        				
	        			case HorizontalAlignment.Center:
	        				m_destination_fgimage_rect.X = (ClientRectangle.Width - m_destination_fgimage_rect.Width) / 2;
	        				break;
	        				
	        			case HorizontalAlignment.Right:
	        				m_destination_fgimage_rect.X = ClientRectangle.Width - m_destination_fgimage_rect.Width;
	        				break;
	        		}
	        	}
	        	
	        	// No horizontal alignment needed
	        	else {
	        		m_destination_fgimage_rect.X = ClientRectangle.X;
					m_destination_fgimage_rect.Width = ClientRectangle.Width;
	        	}
        	}
			
			// Set the size of the highlight rectangle
			m_highlight_rect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
        }
        
        /// <summary>
		/// This overides the onpaint() method for the background of the control
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e) {}
        #endregion
        
        protected override void OnResize(EventArgs e)
		{
			// A zero-width or zero-height Bitmap cannot be created, so a minimized or collapsed
			// control keeps its previous buffer.
			if (ClientSize.Width > 0 && ClientSize.Height > 0) {
				if (m_buff_bitmap != null) {
					m_buff_bitmap.Dispose();
				}
				m_buff_bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
			}
			
			// Images must be laid out before text, because CalculateTextRectangle aligns the
			// caption inside the m_highlight_rect computed here.
			CalculateImageRectangles();
			CalculateTextRectangle();
			
			base.OnResize(e);
		}
        
        protected override void OnMouseDown(MouseEventArgs e)
		{
        	// The IsPushed setter already invalidates, and the base handler is called after the
        	// state change, so MouseDown subscribers see IsPushed as true.
        	IsPushed = true;
        	base.OnMouseDown(e);
        	Invalidate();
		}
        
        protected override void OnMouseUp(MouseEventArgs e)
		{
        	// IsPushed is cleared before the base handler runs, so MouseUp subscribers already see
        	// the button released.
        	IsPushed = false;
        	base.OnMouseUp(e);
        	Invalidate();
		}
	}
}
