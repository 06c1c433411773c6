// Stand-in for the dialog manager (the program's configuration dialogs): it keeps the titles of
// the open dialogs in step with the project's file name, and holds the delegate through which
// dialogs reach the program being edited.
using System.IO;
using System.Windows.Forms;
using WindLDR.CommonInterfaces.RungManagement;
using WINDLDR;

namespace WindLDR.DialogManager
{
    public class dialogManager
    {
        // The project name that the dialog titles show.
        private static string shownName = string.Empty;

        /// <summary>
        /// The folder holds the dialogs' files; the stand-in's dialogs need none.
        /// </summary>
        public dialogManager(string applicationFolder)
        {
        }

        /// <summary>
        /// After the project was saved under another name, replaces the old name in the titles of
        /// the owner's open dialogs.
        /// </summary>
        public static void ActivateFileNameConfigurationDialogs(Form owner)
        {
            string name = Path.GetFileNameWithoutExtension((owner as MainForm)?.ScreenManager.GetMainProgram()?.FileName ?? string.Empty);
            if (shownName.Length > 0 && name != shownName)
            {
                foreach (Form dialog in owner.OwnedForms)
                {
                    dialog.Text = dialog.Text.Replace(shownName, name);
                }
            }
            shownName = name;
        }
    }

    public static class HelperFunctions
    {
        public delegate IProgram CurrentProgramDelegate();

        /// <summary>
        /// Gives the program of the active document.
        /// </summary>
        public static CurrentProgramDelegate currentProgramDelegate;
    }
}
