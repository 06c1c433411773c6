// Stand-in for the script subsystem (the script service and its editor dialog): it keeps the
// editor's settings; no script editing is offered.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindLDR.ScriptManager
{
    public class ScriptService
    {
        private bool showFunctionList;

        public static ScriptService Instance { get; } = new ScriptService();

        /// <summary>
        /// Sets whether the script editor shows its function list.
        /// </summary>
        public void PrepareScriptManager(bool showFunctionList)
        {
            this.showFunctionList = showFunctionList;
        }
    }
}

namespace WindLDR.ScriptManager.Dialogs
{
    /// <summary>
    /// The script editor window; it opens at the size it was last closed at (0: its default size).
    /// </summary>
    public class ScriptEditorDialog : Form
    {
        public static int scriptEditorformWidth;

        public static int scriptEditorformHeight;

        protected override void OnLoad(EventArgs e)
        {
            if (scriptEditorformWidth > 0 && scriptEditorformHeight > 0)
            {
                Size = new Size(scriptEditorformWidth, scriptEditorformHeight);
            }
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            scriptEditorformWidth = Width;
            scriptEditorformHeight = Height;
            base.OnFormClosed(e);
        }
    }
}
