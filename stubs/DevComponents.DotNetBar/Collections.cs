// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System;
using System.Collections;

namespace DevComponents.DotNetBar
{
    /// <summary>The items of a Bar, RibbonBar or RibbonControl.</summary>
    public class SubItemsCollection : CollectionBase
    {
        private bool adding;

        /// <summary>Raised after items are added or cleared.</summary>
        internal event EventHandler Changed;

        public BaseItem this[int index] => (BaseItem)List[index];

        public int Add(BaseItem item)
        {
            return List.Add(item);
        }

        /// <summary>Adds several items, raising Changed once.</summary>
        public void AddRange(BaseItem[] items)
        {
            adding = true;
            try
            {
                foreach (BaseItem item in items)
                {
                    List.Add(item);
                }
            }
            finally
            {
                adding = false;
            }
            OnChanged();
        }

        /// <summary>Index of the item whose Name equals itemName, or -1.</summary>
        public int IndexOf(string itemName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name == itemName)
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnInsertComplete(int index, object value) => OnChanged();

        protected override void OnClearComplete() => OnChanged();

        private void OnChanged()
        {
            if (!adding)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The keyboard shortcuts of a ButtonItem.</summary>
    public class ShortcutsCollection : CollectionBase
    {
        public int Add(eShortcut shortcut)
        {
            return List.Add(shortcut);
        }
    }
}
