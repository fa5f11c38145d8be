using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// A picture control that shows a state as a coloured dot over its image.
    /// </summary>
    public class StateIndicator : PictureBox
    {
        public enum States { Gray, Red, Green }
        private States m_state = States.Gray;
        public States State
        {
            get { return m_state; }
            set
            {
                if (m_state != value)
                {
                    m_state = value;
                    Invalidate();
                }
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Color color = m_state == States.Red ? Color.Red : m_state == States.Green ? Color.LimeGreen : Color.Gray;
            using (SolidBrush brush = new SolidBrush(color))
            {
                pe.Graphics.FillEllipse(brush, 1, 1, Width - 3, Height - 3);
            }
        }
    }
}
