// Stand-in for the print preview: a print preview dialog whose pages list the instruction lines of
// the open program's rungs.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using WindLDR.DataClasses;

namespace WINDLDR
{
    public static class PrintPreviewService
    {
        private static PrintPreviewDialog preview;
        private static Queue<string> lines;

        /// <summary>
        /// Prepares the preview dialog; the pages are made from the program open when it is shown.
        /// </summary>
        public static void Activate()
        {
            var document = new PrintDocument();
            document.BeginPrint += (sender, e) =>
            {
                var ladder = MainController.MainWindow?.ScreenManager.GetMainProgram() as Ladder;
                lines = new Queue<string>(ladder?.Rungs.SelectMany((rung, index) => rung.Lines.Select(line => $"{index + 1}: {line}")) ?? Enumerable.Empty<string>());
            };
            document.PrintPage += PrintPage;
            preview?.Dispose();
            preview = new PrintPreviewDialog { Document = document };
        }

        private static void PrintPage(object sender, PrintPageEventArgs e)
        {
            using (var font = new Font(FontFamily.GenericMonospace, 10))
            {
                float height = font.GetHeight(e.Graphics);
                for (float y = e.MarginBounds.Top; lines.Count > 0 && y + height <= e.MarginBounds.Bottom; y += height)
                {
                    e.Graphics.DrawString(lines.Dequeue(), font, Brushes.Black, e.MarginBounds.Left, y);
                }
            }
            e.HasMorePages = lines.Count > 0;
        }
    }
}
