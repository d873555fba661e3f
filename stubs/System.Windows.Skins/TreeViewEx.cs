// Stand-in for the maker's skin library System.Windows.Skins (namespace System.Windows.Skins.Forms): TreeViewEx, the gradient tree.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace System.Windows.Skins.Forms
{
    /// <summary> A tree whose rows (DrawMode OwnerDrawAll) are painted as a gradient from ColorBegin to ColorEnd,
    /// with an arrow for nodes that have children and their text in ParentFont. </summary>
    public class TreeViewEx : TreeView
    {
        public TreeViewEx()
        {
            ColorBegin = Color.FromArgb(60, 60, 60);
            ColorEnd = Color.FromArgb(43, 43, 43);
            FullRowSelect = true;
        }

        public Color ColorBegin { get; set; }
        public Color ColorEnd { get; set; }
        /// <summary> Font of the nodes that have child nodes (null: the tree's Font). </summary>
        public Font ParentFont { get; set; }

        /// <summary> Where a node's arrow is drawn: a left click there opens or closes the node (the tree shows no plus/minus of its own). </summary>
        int ArrowX(TreeNode node) { return 6 + node.Level * Indent; }

        /// <summary> A menu that a NodeMouseClick handler gives the node opens on that same right click, as in Windows' tree
        /// (its click comes before the context menu; Mono's tree looks for the node's menu on mouse down, before the handler). </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            ContextMenuStrip menu = e.Node.ContextMenuStrip;
            if (e.Button == MouseButtons.Right && menu != null && !menu.Visible && e.Node.TreeView == this) menu.Show(this, e.Location);
            if (e.Button == MouseButtons.Left && e.Node.Nodes.Count > 0 && e.X >= ArrowX(e.Node) - 2 && e.X < ArrowX(e.Node) + 12) e.Node.Toggle();
        }

        /// <summary> The drawn arrow follows every open and close. </summary>
        protected override void OnAfterExpand(TreeViewEventArgs e) { base.OnAfterExpand(e); Invalidate(); }
        protected override void OnAfterCollapse(TreeViewEventArgs e) { base.OnAfterCollapse(e); Invalidate(); }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            if (DrawMode != TreeViewDrawMode.OwnerDrawAll) { e.DrawDefault = true; return; }
            TreeNode node = e.Node;
            if (node == null || e.Bounds.Height <= 0 || !node.IsVisible) return;
            var g = e.Graphics;
            var row = new Rectangle(0, e.Bounds.Y, Math.Max(ClientSize.Width, 1), ItemHeight);
            bool selected = (e.State & TreeNodeStates.Selected) != 0 || node.IsSelected;
            Color top = selected ? ControlPaint.Light(ColorBegin, 0.4f) : ColorBegin, bottom = selected ? ControlPaint.Light(ColorEnd, 0.3f) : ColorEnd;
            using (var b = new LinearGradientBrush(new Rectangle(row.X, row.Y, row.Width, row.Height + 1), top, bottom, LinearGradientMode.Vertical))
                g.FillRectangle(b, row);
            using (var p = new Pen(ControlPaint.Dark(ColorEnd, 0.2f))) g.DrawLine(p, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);

            Color fore = selected ? Color.White : node.ForeColor.IsEmpty ? ForeColor : node.ForeColor;
            int x = ArrowX(node);
            if (node.Nodes.Count > 0)
            {
                int cy = row.Top + row.Height / 2;
                Point[] arrow = node.IsExpanded
                    ? new[] { new Point(x, cy - 2), new Point(x + 8, cy - 2), new Point(x + 4, cy + 3) }
                    : new[] { new Point(x + 2, cy - 4), new Point(x + 7, cy), new Point(x + 2, cy + 4) };
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (var b = new SolidBrush(fore)) g.FillPolygon(b, arrow);
                g.SmoothingMode = SmoothingMode.Default;
            }
            x += 12;
            Font font = node.NodeFont ?? (node.Nodes.Count > 0 && ParentFont != null ? ParentFont : Font);
            TextRenderer.DrawText(g, node.Text, font, new Rectangle(x, row.Top, Math.Max(0, row.Right - x - 4), row.Height), fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }
}
