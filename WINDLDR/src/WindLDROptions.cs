using System.Windows.Forms;
using WindLDR.Globals.INIFileHandler;

namespace WindLDR.Forms
{
    /// <summary>
    /// The options dialog; WindLDROptionsData holds the options read from the user INI at start.
    /// </summary>
    public class WindLDROptions : Form
    {
        public static WindLDROptionsData WindLDROptionsData { get; set; }
    }

    public class WindLDROptionsData
    {
        /// <summary>
        /// Tag comments are imported automatically when a project opens.
        /// </summary>
        public bool AutoCommentImport { get; set; }

        public LadderPreferences LadderPreferences { get; set; } = new LadderPreferences();

        public FbdPreferences FbdPreferences { get; set; } = new FbdPreferences();
    }

    public class LadderPreferences
    {
        public bool IsTagNameAutoCompleteChecked { get; set; }

        public int NumberOfColumns { get; set; }

        public int LineWidth { get; set; }

        public int CommentLines { get; set; }

        /// <summary>
        /// The ladder shows where the printed pages end.
        /// </summary>
        public bool ShowPageBoundary { get; set; }
    }

    public class FbdPreferences
    {
        public bool ShowGrid { get; set; }

        public bool SnapToGrid { get; set; }

        /// <summary>
        /// Reads [FBDPreferences] ShowGrid.
        /// </summary>
        public void ReadIniSettings(INIFile iniFile)
        {
            ShowGrid = iniFile.ReadValue("FBDPreferences", "ShowGrid", true);
        }
    }
}

namespace Common.Defines
{
    public static class StaticVariables
    {
        /// <summary>
        /// The folder where the tag-comment editor finds its reference configuration.
        /// </summary>
        public static string TCE_REFERENCE_CONFIG_PATH;
    }
}
