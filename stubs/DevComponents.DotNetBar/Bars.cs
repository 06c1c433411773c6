// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A row of items shown left to right; also used as the status bar.</summary>
    public class Bar : Control
    {
        public Bar()
        {
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            Controls.Add(flow);
            new ItemHost(Items, flow, null); // kept alive by its handler on Items.Changed
        }

        public SubItemsCollection Items { get; } = new SubItemsCollection();

        protected override Size DefaultSize => new Size(300, 28);
    }

    /// <summary>A ribbon group: its items in a row above its Text; its width follows its content.</summary>
    public class RibbonBar : Control
    {
        private readonly ItemHost host;
        private readonly Label caption = new Label
        {
            Dock = DockStyle.Bottom,
            Height = 18,
            TextAlign = ContentAlignment.MiddleCenter,
            ForeColor = SystemColors.GrayText
        };

        public RibbonBar()
        {
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            Controls.Add(flow);
            Controls.Add(caption);
            host = new ItemHost(Items, flow, FitWidth);
        }

        public SubItemsCollection Items { get; } = new SubItemsCollection();

        protected override Size DefaultSize => new Size(100, 90);

        protected override void OnTextChanged(EventArgs e)
        {
            caption.Text = Text;
            FitWidth();
            base.OnTextChanged(e);
        }

        private void FitWidth()
        {
            int captionWidth = TextRenderer.MeasureText(Text, caption.Font).Width + 8;
            Width = Math.Max(Math.Max(host.PreferredWidth, captionWidth), 40);
        }
    }

    /// <summary>Keeps one child control per item of a collection in a flow panel, in step with the items.</summary>
    internal sealed class ItemHost
    {
        private readonly SubItemsCollection items;
        private readonly FlowLayoutPanel flow;
        private readonly Action sizeChanged;
        private readonly ToolTip toolTip = new ToolTip();
        private readonly Dictionary<BaseItem, Control> views = new Dictionary<BaseItem, Control>();

        public ItemHost(SubItemsCollection items, FlowLayoutPanel flow, Action sizeChanged)
        {
            this.items = items;
            this.flow = flow;
            this.sizeChanged = sizeChanged;
            items.Changed += OnItemsChanged;
        }

        /// <summary>Width needed to show the visible items in one row.</summary>
        public int PreferredWidth
        {
            get
            {
                int width = flow.Padding.Horizontal;
                foreach (KeyValuePair<BaseItem, Control> pair in views)
                {
                    Control view = pair.Value;
                    if (pair.Key.Visible)
                    {
                        width += (view.AutoSize ? view.GetPreferredSize(Size.Empty) : view.Size).Width + view.Margin.Horizontal;
                    }
                }
                return width;
            }
        }

        private void OnItemsChanged(object sender, EventArgs e)
        {
            flow.SuspendLayout();
            foreach (KeyValuePair<BaseItem, Control> pair in views)
            {
                pair.Key.Changed -= OnItemChanged;
                if (pair.Key is ControlContainerItem)
                {
                    pair.Value.Controls.Clear(); // the hosted control is the caller's: detach, do not dispose
                }
                pair.Value.Dispose();
            }
            views.Clear();
            foreach (BaseItem item in items)
            {
                if (!views.ContainsKey(item))
                {
                    views[item] = CreateView(item);
                    item.Changed += OnItemChanged;
                    flow.Controls.Add(views[item]);
                    UpdateView(item, views[item]);
                }
            }
            flow.ResumeLayout();
            sizeChanged?.Invoke();
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            UpdateView((BaseItem)sender, views[(BaseItem)sender]);
            sizeChanged?.Invoke();
        }

        private static Control CreateView(BaseItem item)
        {
            if (item is ProgressBarItem)
            {
                var panel = new Panel { Height = 22, Margin = new Padding(3, 2, 3, 2) };
                panel.Controls.Add(new ProgressBar { Bounds = new Rectangle(0, 3, 100, 16) });
                panel.Controls.Add(new Label { AutoSize = true, Location = new Point(104, 4) });
                return panel;
            }
            if (item is ControlContainerItem)
            {
                return new Panel { Margin = new Padding(3, 2, 3, 2) };
            }
            // Every item becomes a plain WinForms Label or Button here, unlike DotNetBar, whose
            // bars paint their items themselves rather than hosting one control per item.
            Control view = item is LabelItem
                ? new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) }
                : new Button { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(2) };
            view.Click += (sender, e) => item.RaiseClick();
            return view;
        }

        private void UpdateView(BaseItem item, Control view)
        {
            view.Visible = item.Visible;
            view.Enabled = item.Enabled;
            toolTip.SetToolTip(view, item.Tooltip);
            if (item is ProgressBarItem progress)
            {
                var bar = (ProgressBar)view.Controls[0];
                Control label = view.Controls[1];
                bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, progress.Value));
                bar.ForeColor = progress.ColorTable == eProgressBarItemColor.Error ? Color.Red : SystemColors.Highlight;
                label.Text = item.Text;
                toolTip.SetToolTip(bar, item.Tooltip);
                toolTip.SetToolTip(label, item.Tooltip);
                view.Width = label.Left + label.GetPreferredSize(Size.Empty).Width;
            }
            else if (item is ControlContainerItem container)
            {
                if (view.Controls.Count == 0 || view.Controls[0] != container.Control)
                {
                    view.Controls.Clear();
                    if (container.Control != null)
                    {
                        container.Control.Location = Point.Empty;
                        view.Controls.Add(container.Control);
                    }
                }
                view.Size = container.Control?.Size ?? Size.Empty;
            }
            else
            {
                view.Text = item.Text;
            }
        }
    }
}
