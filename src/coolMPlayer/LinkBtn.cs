/*
 * A label styled as a clickable link, with white text and a hand cursor, that turns a fixed
 * highlight colour while the mouse is over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace coolMPlayer
{
    public class LinkBtn : Label
    {
        public LinkBtn()
            : base()
        {
            this.BackColor = Color.Transparent;
            this.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
            this.MouseEnter += new EventHandler(LinkBtn_MouseEnter);
            this.MouseLeave += new EventHandler(LinkBtn_MouseLeave);
        }

        private void LinkBtn_MouseLeave(object sender, EventArgs e)
        {
            // Leaving restores the same white set in the constructor.
            this.ForeColor = Color.White;
        }

        private void LinkBtn_MouseEnter(object sender, EventArgs e)
        {
            this.ForeColor = Color.FromArgb(0x83, 0xA9, 12);
        }
    }
}
