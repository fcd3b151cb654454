// Stand-in for the host's tree grid control (torneTec.Common.Types.DataGridTreeView): a tree whose nodes are the rows of a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Common.Types.DataGridTreeView
{
    public enum DataGridTreeViewCheckMode { Single }

    public enum DataGridTreeViewNodeCustomCheckMode { None }

    public class DataGridTreeViewNodeEventArgs : EventArgs
    {
        public DataGridTreeViewNodeEventArgs(DataGridTreeViewNode node) { Node = node; }

        public DataGridTreeViewNode Node { get; private set; }
    }

    public class DataGridTreeViewCancelEventArgs : CancelEventArgs
    {
        public DataGridTreeViewCancelEventArgs(DataGridTreeViewNode node) { Node = node; }

        public DataGridTreeViewNode Node { get; private set; }
    }

    /// <summary>The column that shows the tree: indentation, expander, check box, icon and text.</summary>
    public class DataGridTreeViewColumn : DataGridViewTextBoxColumn
    {
    }

    /// <summary>The children of a node, or the root nodes of the tree.</summary>
    public class DataGridTreeViewNodeCollection : IEnumerable<DataGridTreeViewNode>
    {
        private readonly List<DataGridTreeViewNode> nodes = new List<DataGridTreeViewNode>();
        private readonly DataGridTreeView tree;
        private readonly DataGridTreeViewNode owner;

        internal DataGridTreeViewNodeCollection(DataGridTreeView tree, DataGridTreeViewNode owner)
        {
            this.tree = tree;
            this.owner = owner;
        }

        internal int Count { get { return nodes.Count; } }

        /// <summary>Adds a node with the given cell values as the last child.</summary>
        public DataGridTreeViewNode Add(params object[] values)
        {
            int rowIndex = owner == null ? tree.Rows.Count : owner.LastDescendant().Index + 1;
            DataGridTreeViewNode node = new DataGridTreeViewNode(tree, owner);
            nodes.Add(node);
            tree.InsertNode(rowIndex, node, values);
            return node;
        }

        public void Clear()
        {
            foreach (DataGridTreeViewNode node in nodes)
            {
                tree.RemoveNode(node);
            }
            nodes.Clear();
        }

        public IEnumerator<DataGridTreeViewNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A node of the tree; it is a row of the grid.</summary>
    public class DataGridTreeViewNode : DataGridViewRow
    {
        private readonly DataGridTreeView tree;
        private bool isChecked;

        internal DataGridTreeViewNode(DataGridTreeView tree, DataGridTreeViewNode parent)
        {
            this.tree = tree;
            Parent = parent;
            Level = parent == null ? 0 : parent.Level + 1;
            Nodes = new DataGridTreeViewNodeCollection(tree, this);
            ImageIndex = -1;
        }

        public DataGridTreeViewNodeCollection Nodes { get; private set; }

        public int ImageIndex { get; set; }

        public bool ShowCheckBox { get; set; }

        public DataGridTreeViewNode Parent { get; private set; }

        public int Level { get; private set; }

        public bool IsExpanded { get; private set; }

        /// <summary>Setting it raises BeforeCheck (cancellable), then AfterCheck.</summary>
        public bool Checked
        {
            get { return isChecked; }
            set { tree.SetChecked(this, value); }
        }

        internal void SetCheckedState(bool value)
        {
            isChecked = value;
        }

        /// <summary>Shows the children, expanding the ancestors too.</summary>
        public void Expand()
        {
            for (DataGridTreeViewNode node = this; node != null; node = node.Parent)
            {
                node.IsExpanded = true;
            }
            tree.UpdateVisibility();
        }

        public void Collapse()
        {
            IsExpanded = false;
            tree.UpdateVisibility();
        }

        internal DataGridTreeViewNode LastDescendant()
        {
            DataGridTreeViewNode last = this;
            while (last.Nodes.Count > 0)
            {
                last = last.Nodes.Last();
            }
            return last;
        }

        internal IEnumerable<DataGridTreeViewNode> SelfAndDescendants()
        {
            yield return this;
            foreach (DataGridTreeViewNode child in Nodes)
            {
                foreach (DataGridTreeViewNode node in child.SelfAndDescendants())
                {
                    yield return node;
                }
            }
        }
    }

    /// <summary>A tree on a DataGridView: children show under an expanded node.</summary>
    public class DataGridTreeView : DataGridView
    {
        private const int Indent = 16;

        public DataGridTreeView()
        {
            Nodes = new DataGridTreeViewNodeCollection(this, null);
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
        }

        public DataGridTreeViewNodeCollection Nodes { get; private set; }

        public bool CheckBoxes { get; set; }

        public DataGridTreeViewCheckMode CheckMode { get; set; }

        public DataGridTreeViewNodeCustomCheckMode RootCustomCheckMode { get; set; }

        public ImageList ImageList { get; set; }

        public Color LineColor { get; set; }

        /// <summary>The node checked last, or null.</summary>
        public DataGridTreeViewNode CheckedNode { get; private set; }

        public event EventHandler<DataGridTreeViewCancelEventArgs> BeforeCheck;

        public event EventHandler<DataGridTreeViewNodeEventArgs> AfterCheck;

        public DataGridTreeViewNode GetNodeForRow(int rowIndex)
        {
            return (DataGridTreeViewNode)Rows[rowIndex];
        }

        public void CollapseAll()
        {
            CurrentCell = null;
            foreach (DataGridTreeViewNode node in Nodes.SelectMany(n => n.SelfAndDescendants()))
            {
                node.Collapse();
            }
        }

        internal void InsertNode(int rowIndex, DataGridTreeViewNode node, object[] values)
        {
            node.CreateCells(this);
            for (int i = 0; i < values.Length && i < node.Cells.Count; i++)
            {
                node.Cells[i].Value = values[i];
            }
            Rows.Insert(rowIndex, node);
            node.Visible = IsShown(node);
        }

        internal void RemoveNode(DataGridTreeViewNode node)
        {
            foreach (DataGridTreeViewNode removed in node.SelfAndDescendants().ToList())
            {
                if (removed == CheckedNode)
                {
                    CheckedNode = null;
                }
                if (removed.DataGridView == this)
                {
                    Rows.Remove(removed);
                }
            }
        }

        internal void UpdateVisibility()
        {
            foreach (DataGridTreeViewNode node in Nodes.SelectMany(n => n.SelfAndDescendants()))
            {
                node.Visible = IsShown(node);
            }
            Invalidate();
        }

        private static bool IsShown(DataGridTreeViewNode node)
        {
            for (DataGridTreeViewNode parent = node.Parent; parent != null; parent = parent.Parent)
            {
                if (!parent.IsExpanded)
                {
                    return false;
                }
            }
            return true;
        }

        internal void SetChecked(DataGridTreeViewNode node, bool value)
        {
            if (node.Checked == value)
            {
                return;
            }
            DataGridTreeViewCancelEventArgs before = new DataGridTreeViewCancelEventArgs(node);
            if (BeforeCheck != null)
            {
                BeforeCheck(this, before);
            }
            if (before.Cancel)
            {
                return;
            }
            if (value && CheckMode == DataGridTreeViewCheckMode.Single && CheckedNode != null)
            {
                CheckedNode.SetCheckedState(false);
            }
            node.SetCheckedState(value);
            if (value)
            {
                CheckedNode = node;
            }
            else if (CheckedNode == node)
            {
                CheckedNode = null;
            }
            Invalidate();
            if (AfterCheck != null)
            {
                AfterCheck(this, new DataGridTreeViewNodeEventArgs(node));
            }
        }

        /// <summary>A click on the expander toggles the node; a click on its box checks it.</summary>
        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (e.RowIndex < 0 || e.ColumnIndex != 0 || !Enabled)
            {
                return;
            }
            DataGridTreeViewNode node = GetNodeForRow(e.RowIndex);
            int x = e.X - node.Level * Indent;
            if (x >= 0 && x < Indent && node.Nodes.Count > 0)
            {
                if (node.IsExpanded)
                {
                    node.Collapse();
                }
                else
                {
                    node.Expand();
                }
            }
            else if (x >= Indent && x < 2 * Indent && CheckBoxes && node.ShowCheckBox)
            {
                node.Checked = !node.Checked;
            }
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.RowIndex < 0 || e.ColumnIndex != 0 || e.Handled)
            {
                return;
            }
            DataGridTreeViewNode node = GetNodeForRow(e.RowIndex);
            Rectangle bounds = e.CellBounds;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            Color back = selected ? e.CellStyle.SelectionBackColor : (node.DefaultCellStyle.BackColor.IsEmpty ? e.CellStyle.BackColor : node.DefaultCellStyle.BackColor);
            Color fore = selected ? e.CellStyle.SelectionForeColor : (node.DefaultCellStyle.ForeColor.IsEmpty ? e.CellStyle.ForeColor : node.DefaultCellStyle.ForeColor);
            Font font = node.DefaultCellStyle.Font ?? e.CellStyle.Font ?? Font;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, bounds);
            }
            int x = bounds.X + node.Level * Indent;
            int middle = bounds.Y + bounds.Height / 2;
            if (node.Nodes.Count > 0)
            {
                Rectangle box = new Rectangle(x + 4, middle - 4, 8, 8);
                using (Pen pen = new Pen(LineColor.IsEmpty ? SystemColors.ControlDark : LineColor))
                {
                    e.Graphics.DrawRectangle(pen, box);
                    e.Graphics.DrawLine(pen, box.Left + 2, middle, box.Right - 2, middle);
                    if (!node.IsExpanded)
                    {
                        e.Graphics.DrawLine(pen, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                    }
                }
            }
            x += Indent;
            if (CheckBoxes && node.ShowCheckBox)
            {
                ControlPaint.DrawCheckBox(e.Graphics, new Rectangle(x + 1, middle - 6, 13, 13), node.Checked ? ButtonState.Checked : ButtonState.Normal);
            }
            x += Indent;
            if (ImageList != null && node.ImageIndex >= 0 && node.ImageIndex < ImageList.Images.Count)
            {
                e.Graphics.DrawImage(ImageList.Images[node.ImageIndex], x, middle - 8, 16, 16);
                x += Indent + 2;
            }
            TextRenderer.DrawText(e.Graphics, Convert.ToString(node.Cells[0].Value), font, new Rectangle(x, bounds.Y, bounds.Right - x, bounds.Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            e.Handled = true;
        }
    }
}
