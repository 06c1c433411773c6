// Stand-in for the script subsystem (the script service and its editor dialog): it holds the
// editor's size; no script editing is offered.
using System.Windows.Forms;

namespace WindLDR.ScriptManager
{
    public class ScriptService
    {
        public static ScriptService Instance { get; } = new ScriptService();

        /// <summary>
        /// Whether the script editor shows its function list; no editor is offered here.
        /// </summary>
        public void PrepareScriptManager(bool showFunctionList)
        {
        }
    }
}

namespace WindLDR.ScriptManager.Dialogs
{
    /// <summary>
    /// The script editor window's size (0: its default size); no editor is offered here.
    /// </summary>
    public class ScriptEditorDialog : Form
    {
        public static int scriptEditorformWidth;

        public static int scriptEditorformHeight;
    }
}
