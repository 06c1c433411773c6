// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A row of document tabs; selecting a tab shows its AttachedControl and hides the others'.</summary>
    public class TabStrip : Control
    {
        private Rectangle[] headers = new Rectangle[0];
        private TabItem selectedTab;

        public TabStrip()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Tabs = new TabsCollection(this);
        }

        public TabsCollection Tabs { get; }

        public TabItem SelectedTab
        {
            get => selectedTab;
            set
            {
                if (selectedTab != value)
                {
                    selectedTab = value;
                    OnTabsChanged();
                }
            }
        }

        protected override Size DefaultSize => new Size(300, 26);

        /// <summary>
        /// Headers are drawn as plain rectangles in system colours, without the styled tab shapes
        /// that DotNetBar's TabStrip draws.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
            for (int i = 0; i < headers.Length && i < Tabs.Count; i++)
            {
                HeaderRow.Draw(e.Graphics, Font, Tabs[i].Text, headers[i], Tabs[i] == selectedTab, Enabled);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int index = HeaderRow.HitTest(headers, e.Location);
            if (e.Button == MouseButtons.Left && index >= 0 && index < Tabs.Count)
            {
                SelectedTab = Tabs[index];
            }
            base.OnMouseDown(e);
        }

        /// <summary>Keeps a tab selected, shows only its control and redraws the headers.</summary>
        internal void OnTabsChanged()
        {
            if (selectedTab == null || !Tabs.Contains(selectedTab))
            {
                TabItem first = Tabs.Count > 0 ? Tabs[0] : null;
                if (selectedTab != first)
                {
                    SelectedTab = first;
                    return;
                }
            }
            var texts = new List<string>();
            foreach (TabItem tab in Tabs)
            {
                texts.Add(tab.Text);
                if (tab.AttachedControl != null && tab != selectedTab)
                {
                    tab.AttachedControl.Visible = false;
                }
            }
            if (selectedTab?.AttachedControl != null)
            {
                selectedTab.AttachedControl.Visible = true;
            }
            headers = HeaderRow.Layout(Font, texts, Height - 1);
            Invalidate();
        }
    }

    /// <summary>The tabs of a TabStrip.</summary>
    public class TabsCollection : Collection<TabItem>
    {
        private readonly TabStrip owner;

        internal TabsCollection(TabStrip owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only inserting and clearing refresh the strip here; removing or replacing a single tab
        /// leaves its headers and selection as they were, whereas DotNetBar's TabStrip updates on
        /// any change to Tabs.
        /// </summary>
        protected override void InsertItem(int index, TabItem item)
        {
            base.InsertItem(index, item);
            item.Changed += OnTabChanged;
            owner.OnTabsChanged();
        }

        protected override void ClearItems()
        {
            foreach (TabItem tab in this)
            {
                tab.Changed -= OnTabChanged;
            }
            base.ClearItems();
            owner.OnTabsChanged();
        }

        private void OnTabChanged(object sender, EventArgs e) => owner.OnTabsChanged();
    }

    /// <summary>Lays out, draws and hit-tests a row of tab headers.</summary>
    internal static class HeaderRow
    {
        /// <summary>Header rectangles left to right; a null text gives an empty rectangle.</summary>
        public static Rectangle[] Layout(Font font, IList<string> texts, int height)
        {
            var result = new Rectangle[texts.Count];
            int x = 2;
            for (int i = 0; i < texts.Count; i++)
            {
                if (texts[i] != null)
                {
                    int width = TextRenderer.MeasureText(texts[i], font).Width + 16;
                    result[i] = new Rectangle(x, 2, width, Math.Max(height - 2, 1));
                    x += width + 2;
                }
            }
            return result;
        }

        /// <summary>Draws one header; the selected one is white.</summary>
        public static void Draw(Graphics g, Font font, string text, Rectangle bounds, bool selected, bool enabled)
        {
            if (!bounds.IsEmpty)
            {
                g.FillRectangle(selected ? SystemBrushes.Window : SystemBrushes.Control, bounds);
                g.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
                TextRenderer.DrawText(g, text, font, bounds, enabled ? SystemColors.ControlText : SystemColors.GrayText);
            }
        }

        /// <summary>Index of the header under the point, or -1.</summary>
        public static int HitTest(Rectangle[] headers, Point point)
        {
            return Array.FindIndex(headers, header => header.Contains(point));
        }
    }
}
