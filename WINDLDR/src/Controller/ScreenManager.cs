using System.Drawing;
using WindLDR.CommonInterfaces.DialogManager;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.TagManager;
using WINDLDR;

namespace WindLDR.ScreenEntityManager
{
    /// <summary>
    /// The editor screens' view of the controller's open program.
    /// </summary>
    public class ScreenManager
    {
        public ScreenManager(ITagProvider tagProvider)
        {
        }

        /// <summary>
        /// Called when the project's modified flag is set.
        /// </summary>
        public delUpdateScreen DelegateEnableUndoMenuItem { get; set; }

        /// <summary>
        /// The open program, null when none is open.
        /// </summary>
        public IProgram GetMainProgram()
        {
            return MainController.Instance.GetMainProgram() as IProgram;
        }

        public void SetModifiedFlagForAllPrograms(bool modified)
        {
            MainController.Instance.SetModifiedFlag(-1, modified);
        }
    }

    /// <summary>
    /// The layout of a program on screen, as the documents show it: one line a rung, LineHeight
    /// high, its instructions ColumnWidth apart.
    /// </summary>
    public static class CoordinatesConverstion
    {
        internal static int LineHeight { get; set; } = 20;

        internal static int ColumnWidth { get; set; } = 80;

        /// <summary>
        /// The screen point of a logical point (X the instruction, Y the row) of a rung (zero-based).
        /// </summary>
        public static Point GetScreenPointFromLogicalPoint(IProgram program, int rungIndex, Point logicalPoint)
        {
            return new Point(logicalPoint.X * ColumnWidth, (rungIndex + logicalPoint.Y) * LineHeight);
        }
    }
}
