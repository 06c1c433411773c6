// Stand-in for the property window (the properties of the selected instruction): a titled, empty
// pane whose title follows the program's language.
using System.Windows.Forms;
using WindLDR.Globals.ResourceManagement;

namespace WINDLDR
{
    public class PropertyWindow : UserControl
    {
        private readonly Label title = new Label { Dock = DockStyle.Top };

        public PropertyWindow()
        {
            Controls.Add(title);
        }

        public void UpdateMultiLingualValues()
        {
            title.Text = XMLResourceManager.Default.GetMLString("PROPERTIES", "Properties");
        }
    }
}
