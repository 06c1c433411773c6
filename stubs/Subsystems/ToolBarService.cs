// Stand-in for the toolbar service (the instruction toolbars, screen tips and quick access toolbar
// of the ribbon): it keeps the PLC whose instruction toolbar is registered and gives the ribbon's
// buttons their screen tips; it has no instruction toolbars or quick access items of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace WINDLDR
{
    public class ToolBarService
    {
        /// <summary>
        /// The screen tip style that turns the tips off.
        /// </summary>
        private const string NoScreenTips = "None";

        private readonly Form mainForm;
        private List<ButtonItem> buttons = new List<ButtonItem>();
        private string instructionToolBarPLC;

        public ToolBarService(Form mainForm)
        {
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Raised when the element selected in the instruction toolbar changes.
        /// </summary>
        public event EventHandler OnElementSelectionChange;

        public string CurrentScreenTipStyle { get; set; }

        /// <summary>
        /// Collects the buttons of the main form's ribbon groups.
        /// </summary>
        public void InitializeToolbarButtons()
        {
            buttons = Controls(mainForm).OfType<RibbonBar>().SelectMany(bar => bar.Items.OfType<ButtonItem>()).ToList();
        }

        /// <summary>
        /// Each button's tip is its text, or nothing with the style "None".
        /// </summary>
        public void ApplySuperToolTipToRibbonControls(string screenTipStyle)
        {
            foreach (ButtonItem button in buttons)
            {
                button.Tooltip = screenTipStyle == NoScreenTips ? string.Empty : button.Text;
            }
        }

        public void SetDefaultQATStateToWindLDROptions(List<string> defaultQATItems)
        {
        }

        public void LoadPLCList()
        {
        }

        /// <summary>
        /// Registers the instruction toolbar of a PLC. Another PLC's toolbar drops the selected
        /// element, which is reported unless this is the first registration.
        /// </summary>
        public void RegisterInstructionToolBar(string plcName, bool isInitial)
        {
            bool changed = plcName != instructionToolBarPLC;
            instructionToolBarPLC = plcName;
            if (changed && !isInitial)
            {
                OnElementSelectionChange?.Invoke(this, EventArgs.Empty);
            }
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(child => Controls(child).Prepend(child));
        }
    }
}
