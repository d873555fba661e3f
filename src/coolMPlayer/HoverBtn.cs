/*
 * A picture box that shows one picture at rest and swaps to a second picture while the mouse is
 * over it. Setting Image stores the resting picture and displays it. The mouse handlers then
 * switch what the base control shows between the two pictures.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace coolMPlayer
{
    public class HoverBtn : PictureBox
    {
        private Image img;
        public Image Image
        {
            get { return img; }
            set
            {
                img = value;
                base.Image = value;
            }
        }
        private Image hoverImage;
        public Image HoverImage
        {
            get { return hoverImage; }
            set { hoverImage = value; }
        }

        public HoverBtn()
            : base()
        {
            this.BackColor = Color.Transparent;
            this.MouseEnter += new EventHandler(HoverBtn_MouseEnter);
            this.MouseLeave += new EventHandler(HoverBtn_MouseLeave);

        }

        private void HoverBtn_MouseLeave(object sender, EventArgs e)
        {
            if (base.Image != this.Image)
                base.Image = this.Image;
        }

        private void HoverBtn_MouseEnter(object sender, EventArgs e)
        {
            // If HoverImage was never set, hovering shows no picture until the mouse leaves.
            if (this.HoverImage != base.Image)
                base.Image = this.HoverImage;
        }
    }
}
