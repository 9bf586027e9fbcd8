/*
 * Shows one gesture path on a translucent panel. Assigning Gesture or Points stores its points,
 * fits them to the current client area and requests a repaint. OnPaint draws the fitted path as
 * connected lines with small start and end markers, and a one-pixel border. The colour properties
 * change the shared pens and brushes and repaint, so new colours apply on the next paint without
 * refitting the points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MouseGestures;
using MouseGestures.Utilities;

namespace GestureRecognizer
{
	public class GesturePanel : Panel
	{
        /// <summary>
        /// Gesture last assigned; null when the points came from Points or Clear.
        /// </summary>
        private Gesture m_Gesture = null;
        /// <summary>
        /// Fitted points in client coordinates; never null, and an empty array draws nothing.
        /// </summary>
        private PointF[] m_Points = new PointF[0];
        /// <summary>
        /// Bounds of the points, passed by reference through each fitting step so every step sees
        /// the previous step's result.
        /// </summary>
        private PointF m_MinPoint = new PointF();
        private PointF m_MaxPoint = new PointF();

		/// <summary>
		/// BaseColor and Transparency together make BackColor, so each setter combines its new
		/// value with the other one's stored field.
		/// </summary>
		private Color m_BaseColor;
		private int m_Transparency;

		private Pen m_Pen;
		private Pen m_BasePen;
		private SolidBrush m_StartBrush;
		private SolidBrush m_EndBrush;

		/// <summary>
		/// Colours the border pen and, with Transparency as alpha, the background.
		/// </summary>
		public Color BaseColor
		{
			get { return m_BaseColor; }
			set
			{
				m_BaseColor = value;
				m_BasePen.Color = value;
				this.BackColor = Color.FromArgb(m_Transparency, value);
				Invalidate();
			}
		}

		/// <summary>
		/// Used as the alpha of BackColor, so Color.FromArgb needs it between 0 (fully clear) and
		/// 255 (opaque).
		/// </summary>
		public int Transparency
		{
			get { return m_Transparency; }
			set
			{
				m_Transparency = value;
				this.BackColor = Color.FromArgb(value, m_BaseColor);
				Invalidate();
			}
		}

		public Color StartColor
		{
			get { return m_StartBrush.Color; }
			set {   m_StartBrush.Color = value;
					Invalidate(); }
		}

		public Color StandardColor
		{
			get { return m_Pen.Color; }
			set { m_Pen.Color = value;
				  Invalidate(); }
		}

		public Color EndColor
		{
			get { return m_EndBrush.Color; }
			set
			{
				m_EndBrush.Color = value;
				Invalidate();
			}
		}

        public Gesture Gesture
        {
            get { return m_Gesture; }
            set
            {
                if (value == null)
                {
                    m_Gesture = null;
                    m_Points = new PointF[0];
                }
                else
                {
                    m_Gesture = value;
                    m_Points = value.ToArray();

                    // Scale points to fit the panel
                    Mathematics.GetBoundingBox(m_Points, out m_MinPoint, out m_MaxPoint);
                    Mathematics.TranslateToOrigin(m_Points, ref m_MinPoint, ref m_MaxPoint);
                    // Fitting uses ClientSize at assignment time with a 10-pixel margin on the
                    // shorter side: a 200 by 150 panel scales the path into 140 pixels and then
                    // centres it in 200 by 150. Resizing the panel later does not refit.
                    Mathematics.ScaleToFit(m_Points, Math.Min(this.ClientSize.Width, this.ClientSize.Height) - 10, ref m_MinPoint, ref m_MaxPoint);
                    Mathematics.TranslateToCenter(m_Points, this.ClientSize.Width, this.ClientSize.Height, ref m_MinPoint, ref m_MaxPoint);
                }
                Invalidate();
            }
        }

        public PointF[] Points
        {
            get { return m_Points; }
            set
            {
                // Points set directly are not tied to any gesture.
                m_Gesture = null;
                if (value == null)
                {
                    m_Points = new PointF[0];
                }
                else
                {
                    m_Points = value;
                    // An empty array skips fitting, keeps the previous bounds and draws nothing.
                    if (m_Points.Length > 0)
                    {
                        // Scale points to fit the panel
                        Mathematics.GetBoundingBox(m_Points, out m_MinPoint, out m_MaxPoint);
                        Mathematics.TranslateToOrigin(m_Points, ref m_MinPoint, ref m_MaxPoint);
                        Mathematics.ScaleToFit(m_Points, Math.Min(this.ClientSize.Width, this.ClientSize.Height) - 10, ref m_MinPoint, ref m_MaxPoint);
                        Mathematics.TranslateToCenter(m_Points, this.ClientSize.Width, this.ClientSize.Height, ref m_MinPoint, ref m_MaxPoint);
                    }
                }
                Invalidate();
            }
        }

		public GesturePanel()
			: base()
		{
            // User painting with optimized double buffering keeps the redraw after each Invalidate
            // from flickering.
            SetStyle( ControlStyles.UserPaint |
                      ControlStyles.AllPaintingInWmPaint |
                      ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;
			m_BaseColor = Color.Gray;
			m_Transparency = 100;

            m_Pen = new Pen(Color.Black, 1);
            m_BasePen = new Pen(Color.Gray, 1);
            m_StartBrush = new SolidBrush(Color.Green);
            m_EndBrush = new SolidBrush(Color.Red);

			BackColor = Color.FromArgb(m_Transparency, m_BaseColor);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Draw gesture
            if (m_Points.Length > 1)
            {
                // DrawLines needs at least two points, so a one-point path is not drawn at all.
                e.Graphics.DrawLines(m_Pen, m_Points);
                // Each marker is a 3 by 3 square offset by 1.5, so it is centred on the first or
                // last point.
                e.Graphics.FillRectangle(m_StartBrush, m_Points[0].X - 1.5f, m_Points[0].Y - 1.5f, 3, 3);
                e.Graphics.FillRectangle(m_EndBrush, m_Points[m_Points.Length - 1].X - 1.5f, m_Points[m_Points.Length - 1].Y - 1.5f, 3, 3);
            }

			// Draw base color
			e.Graphics.DrawRectangle(m_BasePen, 0, 0, this.Width - 1, this.Height - 1);
		}


        /// <summary>
        /// Clear the current gesture(s) on the panel
        /// </summary>
        public void Clear()
        {
            // Leaves the same state as assigning null to Points.
            m_Gesture = null;
            m_Points = new PointF[0];
            Invalidate();
        }
	}
}
