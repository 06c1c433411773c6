// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>Colour of a progress bar item.</summary>
    public enum eProgressBarItemColor
    {
        Normal,
        Error
    }

    /// <summary>Keyboard shortcut; the values are System.Windows.Forms.Keys values.</summary>
    public enum eShortcut : int
    {
        None = 0
    }

    /// <summary>Common base of the items shown by a Bar, RibbonBar or RibbonControl.</summary>
    public class BaseItem : Component
    {
        private string text = "";
        private bool enabled = true;
        private bool visible = true;
        private string tooltip = "";

        /// <summary>Item name, used by SubItemsCollection.IndexOf.</summary>
        public string Name { get; set; } = "";

        public string Text
        {
            get => text;
            set => Set(ref text, value ?? "");
        }

        public bool Enabled
        {
            get => enabled;
            set => Set(ref enabled, value);
        }

        public bool Visible
        {
            get => visible;
            set => Set(ref visible, value);
        }

        public string Tooltip
        {
            get => tooltip;
            set => Set(ref tooltip, value ?? "");
        }

        public event EventHandler Click;

        /// <summary>Raised when a shown property changes, so the showing control can update.</summary>
        internal event EventHandler Changed;

        /// <summary>Raises Click.</summary>
        public void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Stores a property value and raises Changed if it differs.</summary>
        protected void Set<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A button.</summary>
    public class ButtonItem : BaseItem
    {
        public ButtonItem(string name, string text)
        {
            Name = name;
            Text = text;
        }

        /// <summary>Keyboard shortcuts (stored only; no key handling).</summary>
        public ShortcutsCollection Shortcuts { get; } = new ShortcutsCollection();
    }

    /// <summary>A text label.</summary>
    public class LabelItem : BaseItem
    {
    }

    /// <summary>A progress bar followed by the item's text.</summary>
    public class ProgressBarItem : BaseItem
    {
        private int value;
        private eProgressBarItemColor colorTable;

        public int Value
        {
            get => value;
            set => Set(ref this.value, value);
        }

        /// <summary>Bar colour: Error shows red.</summary>
        public eProgressBarItemColor ColorTable
        {
            get => colorTable;
            set => Set(ref colorTable, value);
        }
    }

    /// <summary>An item that shows any control.</summary>
    public class ControlContainerItem : BaseItem
    {
        private Control control;

        public Control Control
        {
            get => control;
            set => Set(ref control, value);
        }
    }

    /// <summary>A ribbon tab; its Panel is shown while the tab is selected.</summary>
    public class RibbonTabItem : BaseItem
    {
        private bool isChecked;
        private RibbonPanel panel;

        /// <summary>Whether the tab is selected; setting it true selects the tab.</summary>
        public bool Checked
        {
            get => isChecked;
            set => Set(ref isChecked, value);
        }

        public RibbonPanel Panel
        {
            get => panel;
            set => Set(ref panel, value);
        }
    }

    /// <summary>A docking window item (no behaviour).</summary>
    public class DockContainerItem : BaseItem
    {
    }

    /// <summary>A tab of a TabStrip.</summary>
    public class TabItem : Component
    {
        private string text = "";
        private Control attachedControl;

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Control shown while the tab is selected.</summary>
        public Control AttachedControl
        {
            get => attachedControl;
            set
            {
                attachedControl = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        internal event EventHandler Changed;
    }

    /// <summary>A command (no behaviour).</summary>
    public class Command : Component
    {
    }
}
