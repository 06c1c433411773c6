// Stand-in for the DevComponents DotNetBar control library: plain WinForms controls with only the
// members the program calls.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.Editors
{
    /// <summary>A small whole-number input (a NumericUpDown).</summary>
    public class IntegerInput : Control
    {
        private readonly NumericUpDown upDown = new NumericUpDown
        {
            Dock = DockStyle.Fill,
            Minimum = int.MinValue,
            Maximum = int.MaxValue
        };

        /// <summary>Creates the input.</summary>
        public IntegerInput()
        {
            Controls.Add(upDown);
        }

        /// <summary>Current value, kept between MinValue and MaxValue.</summary>
        public int Value
        {
            get { return (int)upDown.Value; }
            set { upDown.Value = System.Math.Max(upDown.Minimum, System.Math.Min(upDown.Maximum, value)); }
        }

        /// <summary>Lowest value.</summary>
        public int MinValue
        {
            get { return (int)upDown.Minimum; }
            set { upDown.Minimum = value; }
        }

        /// <summary>Highest value.</summary>
        public int MaxValue
        {
            get { return (int)upDown.Maximum; }
            set { upDown.Maximum = value; }
        }

        protected override Size DefaultSize
        {
            get { return new Size(60, 20); }
        }
    }
}
