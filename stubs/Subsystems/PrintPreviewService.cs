// Stand-in for the print preview. No command of the main window shows a preview or prints, so
// nothing is prepared.
namespace WINDLDR
{
    public static class PrintPreviewService
    {
        public static void Activate()
        {
        }
    }
}
