using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace WindLDR.UserControls
{
    /// <summary>
    /// The start-up splash: the program's name and version in a borderless window.
    /// </summary>
    public class Splash : Form
    {
        /// <summary>
        /// Shows the splash for a second and a half.
        /// </summary>
        public static void ShowSplash()
        {
            using (var splash = new Splash { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(400, 160), ShowInTaskbar = false })
            {
                splash.Controls.Add(new Label
                {
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font(FontFamily.GenericSansSerif, 18),
                    Text = Application.ProductName + "\n" + Application.ProductVersion
                });
                splash.Show();
                splash.Refresh();
                Thread.Sleep(1500);
            }
        }
    }
}
