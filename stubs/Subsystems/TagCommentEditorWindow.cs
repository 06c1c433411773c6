// Stand-in for the tag-comment editor window: its operand list holds the addresses of the tags of
// the open program's symbol table (ID -1).
using System.Linq;
using System.Windows.Forms;
using WindLDR.DataClasses;

namespace WINDLDR
{
    public class TagCommentEditorWindow : UserControl
    {
        private readonly ComboBox operandCombo = new ComboBox { Dock = DockStyle.Top };

        public TagCommentEditorWindow()
        {
            Controls.Add(operandCombo);
        }

        /// <summary>
        /// Fills the operand list anew from the symbol table.
        /// </summary>
        public void RefreshOperandCombo()
        {
            operandCombo.Items.Clear();
            var table = Ladder.TagManager?.GetSymbolTable(-1) as SymbolTable;
            operandCombo.Items.AddRange(table?.Tags.Select(tag => (object)tag.Address).ToArray() ?? new object[0]);
        }
    }
}
