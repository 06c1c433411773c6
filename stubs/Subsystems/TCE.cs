// Stand-in for the tag-comment grid subsystem: a grid of the address, name and comment of the tags
// of the open program's symbol table (ID -1), edited in place.
using System;
using System.Drawing;
using System.Windows.Forms;
using WindLDR.DataClasses;

namespace TCE
{
    public class TCEManager
    {
        public static TCEManager Instance { get; } = new TCEManager();

        public TCEMainControl TCEMain { get; set; } = new TCEMainControl();

        /// <summary>
        /// Turns the grid's keyboard shortcut (Ctrl+C copies the selected cells) on or off.
        /// </summary>
        public void EnableDisableShorCuts(bool enable)
        {
            TCEMain.Grid.ClipboardCopyMode = enable ? DataGridViewClipboardCopyMode.EnableWithAutoHeaderText : DataGridViewClipboardCopyMode.Disable;
        }
    }

    /// <summary>
    /// The grid. Its members may be called from any thread: once the control has a handle they run
    /// on its thread.
    /// </summary>
    public class TCEMainControl : UserControl
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
        };

        public TCEMainControl()
        {
            foreach (string column in new[] { "Address", "Name", "Comment" })
            {
                Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = column, HeaderText = column, DataPropertyName = column });
            }
            Grid.Columns[0].ReadOnly = true;
            Controls.Add(Grid);
        }

        /// <summary>
        /// Shows the tags of symbol table -1 of Ladder.TagManager (none while no table is registered);
        /// edits change the tags themselves.
        /// </summary>
        public void RefreshTags()
        {
            Run(() =>
            {
                Grid.DataSource = null;
                Grid.DataSource = (Ladder.TagManager?.GetSymbolTable(-1) as SymbolTable)?.Tags;
            });
        }

        /// <summary>
        /// The current cell's row and column, -1 and -1 when there is none.
        /// </summary>
        public void GetCurrentCell(out int row, out int column)
        {
            Point cell = Point.Empty;
            Run(() => cell = Grid.CurrentCellAddress);
            row = cell.Y;
            column = cell.X;
        }

        /// <summary>
        /// Makes the cell current if the grid has it.
        /// </summary>
        public void SetCurrentCell(int row, int column)
        {
            Run(() =>
            {
                if (row >= 0 && row < Grid.RowCount && column >= 0 && column < Grid.ColumnCount)
                {
                    Grid.CurrentCell = Grid[column, row];
                }
            });
        }

        /// <summary>
        /// Ends an edit in progress, dropping the value being typed.
        /// </summary>
        public void CancelEditTCEGridView()
        {
            Run(() =>
            {
                Grid.CancelEdit();
                Grid.EndEdit();
            });
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                RefreshTags();
            }
        }

        private void Run(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
