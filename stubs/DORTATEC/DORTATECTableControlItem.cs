// Stand-in for the map program's (GisMap) control library: the flat button its panels use.
using System.Drawing;
using System.Windows.Forms;

namespace DORTATEC.DORTATECControls
{
    /// <summary>
    /// A flat button: its background is ColorNormal, ColorMouseOver under the mouse, ColorSelect
    /// when Selected; DisplayText is painted from TextLeft/TextTop with TextAlign. Click is raised
    /// on a click.
    /// </summary>
    public class DORTATECTableControlItem : Control
    {
        private bool m_bMouseOver;

        public Color ColorNormal { get; set; }
        public Color ColorMouseOver { get; set; }
        public Color ColorSelect { get; set; }
        public string DisplayText { get; set; }
        public Font TextFont { get; set; }
        public Color TextColor { get; set; }
        public int TextLeft { get; set; }
        public int TextTop { get; set; }
        public StringAlignment TextAlign { get; set; }
        public int Index { get; set; }
        public bool Selected { get; set; }
        public TabControl TabControl { get; set; }
        public Control TabPanel { get; set; }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            m_bMouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            m_bMouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Selected ? ColorSelect : m_bMouseOver ? ColorMouseOver : ColorNormal);
            using (StringFormat format = new StringFormat { Alignment = TextAlign })
            using (SolidBrush brush = new SolidBrush(TextColor))
            {
                // The text box keeps TextLeft on both sides, so centred text stays in the middle.
                e.Graphics.DrawString(DisplayText, TextFont ?? Font, brush,
                    new RectangleF(TextLeft, TextTop, Width - 2 * TextLeft, Height - TextTop), format);
            }
        }
    }
}
