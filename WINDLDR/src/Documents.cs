using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindLDR.CommonInterfaces;
using WindLDR.DataClasses;
using WindLDR.Globals.ResourceManagement;

namespace WINDLDR
{
    /// <summary>
    /// A document of the main window: a diagram's rungs, one line a rung ("Rung 1: LOD I0000; OUT
    /// Q0000"), read-only. Invalidating it shows the rungs anew.
    /// </summary>
    public class LDRDocument : UserControl
    {
        private readonly ListBox view = new ListBox
        {
            Dock = DockStyle.Fill,
            IntegralHeight = false,
            HorizontalScrollbar = true,
            Font = new Font(FontFamily.GenericMonospace, 10)
        };

        private List<Rung> rungs = new List<Rung>();

        public LDRDocument()
        {
            Controls.Add(view);
        }

        /// <summary>
        /// The diagram shown: 0 the main program, else a subroutine's or user macro's.
        /// </summary>
        public int DiagramID { get; set; }

        public void ShowRungs(List<Rung> rungs)
        {
            this.rungs = rungs;
            ShowLines();
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            ShowLines();
            base.OnInvalidated(e);
        }

        private void ShowLines()
        {
            string format = XMLResourceManager.Default.GetMLString("DOCUMENT_RUNG_0", "Rung {0}: {1}");
            view.Items.Clear();
            view.Items.AddRange(rungs.Select((rung, index) => string.Format(format, index + 1, string.Join("; ", rung.Lines))).ToArray());
        }
    }

    public class RecipeEditor : LDRDocument
    {
    }

    public class ExpansionModuleEditor : LDRDocument
    {
    }

    /// <summary>
    /// The info window: the messages of the last compile, one line each.
    /// </summary>
    public class InfoWindow : UserControl
    {
        private readonly ListBox messages = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public InfoWindow()
        {
            Controls.Add(messages);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 18, Text = XMLResourceManager.Default.GetMLString("INFO_WINDOW", "Info") });
        }

        /// <summary>
        /// Lists the current messages; with show, shows the window too.
        /// </summary>
        public void ShowErrorMessages(bool show)
        {
            IMessageList messageList = WindLDR.MessageHandler.MessageHandler.GetCurrentMessageList();
            messages.Items.Clear();
            for (int i = 0; i < messageList.Count(); i++)
            {
                messages.Items.Add(messageList.GetMessage(i).ToString());
            }
            Visible |= show;
        }
    }
}
