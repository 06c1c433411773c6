// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>The main form of a ribbon program; a plain Form.</summary>
    public class Office2007RibbonForm : Form
    {
    }

    /// <summary>The page of a ribbon tab: its child RibbonBars side by side in the order added.</summary>
    public class RibbonPanel : Panel
    {
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int x = 3;
            foreach (Control child in Controls)
            {
                // While the panel is hidden every child reports Visible false, so lay them all out.
                if (child.Visible || !Visible)
                {
                    child.SetBounds(x, 2, child.Width, Math.Max(ClientSize.Height - 4, 0));
                    x += child.Width + 3;
                }
            }
            Invalidate();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            PerformLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (Control child in Controls)
            {
                if (child.Visible)
                {
                    e.Graphics.DrawLine(SystemPens.ControlDark, child.Right + 1, 4, child.Right + 1, Height - 4);
                }
            }
        }
    }

    /// <summary>A ribbon: a row with one header per RibbonTabItem, and below it the selected tab's Panel.</summary>
    public class RibbonControl : Control
    {
        private const int HeaderHeight = 26;
        private readonly List<RibbonTabItem> tabs = new List<RibbonTabItem>();
        private Rectangle[] headers = new Rectangle[0];
        private RibbonTabItem selected;
        private bool expanded = true;
        private int expandedHeight;
        private bool syncing;

        public RibbonControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Items.Changed += OnItemsChanged;
        }

        /// <summary>The tabs; each tab's Panel becomes a child control.</summary>
        public SubItemsCollection Items { get; } = new SubItemsCollection();

        public RibbonTabItem SelectedRibbonTabItem
        {
            get => selected;
            set
            {
                selected = value;
                Sync();
            }
        }

        /// <summary>Whether the panels are shown; false shrinks the ribbon to its header row.</summary>
        public bool Expanded
        {
            get => expanded;
            set
            {
                if (expanded != value)
                {
                    expanded = value;
                    expandedHeight = value ? expandedHeight : Height;
                    Height = value ? Math.Max(expandedHeight, HeaderHeight) : HeaderHeight;
                    Sync();
                }
            }
        }

        protected override Size DefaultSize => new Size(600, 130);

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            headers = HeaderRow.Layout(Font, tabs.ConvertAll(tab => tab.Visible ? tab.Text : null), HeaderHeight);
            foreach (Control child in Controls)
            {
                child.SetBounds(0, HeaderHeight, Width, Math.Max(Height - HeaderHeight, 0));
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
            for (int i = 0; i < headers.Length && i < tabs.Count; i++)
            {
                HeaderRow.Draw(e.Graphics, Font, tabs[i].Text, headers[i], tabs[i] == selected, tabs[i].Enabled);
            }
        }

        /// <summary>
        /// While Expanded is false, a header click here only selects the tab, and Sync keeps that
        /// tab's panel hidden. The DotNetBar ribbon instead shows the panel as a popup below the
        /// collapsed header row.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int index = HeaderRow.HitTest(headers, e.Location);
            if (e.Button == MouseButtons.Left && index >= 0 && index < tabs.Count && tabs[index].Enabled)
            {
                SelectedRibbonTabItem = tabs[index];
                tabs[index].RaiseClick();
            }
            base.OnMouseDown(e);
        }

        private void OnItemsChanged(object sender, EventArgs e)
        {
            tabs.ForEach(tab => tab.Changed -= OnTabChanged);
            tabs.Clear();
            foreach (BaseItem item in Items)
            {
                if (item is RibbonTabItem tab)
                {
                    tabs.Add(tab);
                    tab.Changed += OnTabChanged;
                }
            }
            Sync();
        }

        private void OnTabChanged(object sender, EventArgs e)
        {
            if (!syncing)
            {
                selected = ((RibbonTabItem)sender).Checked ? (RibbonTabItem)sender : selected;
                Sync();
            }
        }

        /// <summary>Shows the selected tab's panel, hides the others and sets Checked.</summary>
        private void Sync()
        {
            if (selected == null || !tabs.Contains(selected))
            {
                selected = tabs.Find(tab => tab.Checked) ?? (tabs.Count > 0 ? tabs[0] : null);
            }
            syncing = true;
            foreach (RibbonTabItem tab in tabs)
            {
                tab.Checked = tab == selected;
                if (tab.Panel != null)
                {
                    if (tab.Panel.Parent != this)
                    {
                        Controls.Add(tab.Panel);
                    }
                    tab.Panel.Visible = expanded && tab == selected;
                }
            }
            syncing = false;
            PerformLayout();
        }
    }
}
