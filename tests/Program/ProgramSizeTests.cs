/*
 * Exercises the status bar's program-size bar through SetBarProgramSize and the static
 * GetMaxProgramSize. Show sets the global model and program type, opens or closes a project, and
 * presets the bar to a value and colour that the call should replace. It then makes the call on
 * the UI thread, so any field the call leaves alone shows up as the preset. The expected values
 * are the size as a percentage of the model's maximum.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using WindLDR.CommonInterfaces;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.ResourceManagement;
using WINDLDR;
using Xunit;
using Status = WINDLDR.MainForm.PROGRAM_SIZE_STATUS;

namespace WindLDR.Tests.Program
{
    /// <summary>
    /// The program-size bar of the status bar (SetBarProgramSize, GetMaxProgramSize).
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class ProgramSizeTests
    {
        private readonly MainWindowFixture window;

        public ProgramSizeTests(MainWindowFixture window)
        {
            this.window = window;
        }

        /// <summary>
        /// With a new project of the model open (or none), a ladder or FBD program, shows the size
        /// in the bar, which is preset to 77 in the colour the status does not give.
        /// </summary>
        private ProgressBarItem Show(EnumPLCTypes plc, bool fbd, long size, Status status, bool open = true)
        {
            return window.Run(() =>
            {
                GlobalFunctions.PLCType = plc;
                // StandardProgram is used for FBD and LimitedProgram for ladder. The finally below
                // restores the ladder type, so later tests start from it.
                GlobalFunctions.ProgramType = fbd ? FT1AProgramType.StandardProgram : FT1AProgramType.LimitedProgram;
                if (open)
                {
                    // Runs file menu command 2000 when a project should be open; otherwise closes
                    // project -1.
                    MainController.Instance.ExcuteFileMenuCommand(2000);
                }
                else
                {
                    MainController.Instance.CloseCurrentProject(-1, CloseReason.None);
                }
                var bar = window.Field<ProgressBarItem>("progressBarSize");
                // A value the call does not set stays 77.
                bar.Value = 77;
                // The preset colour is the opposite of the one the status should give, so a colour
                // the call leaves unchanged fails the check.
                bar.ColorTable = status == Status.SizeOverError ? eProgressBarItemColor.Normal : eProgressBarItemColor.Error;
                try
                {
                    window.Form.SetBarProgramSize(size, status);
                }
                finally
                {
                    GlobalFunctions.ProgramType = FT1AProgramType.LimitedProgram;
                }
                return bar;
            });
        }

        private static string Text(long size)
        {
            // The expected text comes from the same resource string as the bar's, formatted with
            // the shown size.
            return string.Format(XMLResourceManager.Default.GetMLString("STATUS_BAR_PROGRAM_SIZE_0"), size);
        }

        [Fact]
        public void LadderSizeIsShownAgainstTheModelsMaximum()
        {
            ProgressBarItem bar = Show(EnumPLCTypes.FC6A_C16, false, 16000, Status.Normal);
            // 16000 out of a 64000 maximum is 25 percent.
            Assert.Equal(25, bar.Value);
            Assert.Equal(eProgressBarItemColor.Normal, bar.ColorTable);
            Assert.Equal(Text(16000), bar.Text);
            Assert.Contains("64000", bar.Tooltip);
        }

        /// <summary>
        /// Only Is128kbEnabled is supplied; it picks the larger maximum in the cases below.
        /// </summary>
        private class Settings : IFunctionAreaSettings
        {
            public bool Is128kbEnabled { get; set; }
        }

        [Theory]
        [InlineData(EnumPLCTypes.FC6A_C16, false, 64000)]
        [InlineData(EnumPLCTypes.FC6A_C16, true, 128000)]
        [InlineData(EnumPLCTypes.FT1J_Touch, false, 38000)]
        [InlineData(EnumPLCTypes.OpenNet, false, 15000)]
        public void MaxSizeDependsOnTheModelAndItsAddressUnit(EnumPLCTypes plc, bool is128kb, long max)
        {
            // Set directly on the test thread: GetMaxProgramSize is static and needs no window.
            GlobalFunctions.PLCType = plc;
            // The flag doubles the first model's maximum from 64000 to 128000; the other models
            // keep their own figures.
            Assert.Equal(max, MainForm.GetMaxProgramSize(new Settings { Is128kbEnabled = is128kb }));
        }

        // Initial shows 0; only a size over the maximum turns the bar red, and the value stops at
        // 100. Byte-addressed models (FT1A-40) show both the size and the maximum doubled.
        [Theory]
        [InlineData(EnumPLCTypes.FC6A_C16, Status.Initial, 50000, 0, eProgressBarItemColor.Normal, 0)]
        [InlineData(EnumPLCTypes.FC6A_C16, Status.SizeOverError, 70000, 100, eProgressBarItemColor.Error, 70000)]
        [InlineData(EnumPLCTypes.FC6A_C16, Status.OtherError, 32000, 50, eProgressBarItemColor.Normal, 32000)]
        [InlineData(EnumPLCTypes.FC6A_C16, Status.Normal, 48000, 75, eProgressBarItemColor.Normal, 48000)]
        [InlineData(EnumPLCTypes.FT1A_40, Status.Normal, 9500, 50, eProgressBarItemColor.Normal, 19000)]
        public void StatusGivesValueAndColour(EnumPLCTypes plc, Status status, long size, int value, eProgressBarItemColor colour, long shown)
        {
            // 48000 of 64000 gives 75, and 32000 gives 50 under OtherError, still in the normal
            // colour. 70000 exceeds the maximum, so the value stops at 100 and turns red. In the
            // byte-addressed case 9500 is shown as 19000 against a doubled maximum, so the ratio
            // stays 50.
            ProgressBarItem bar = Show(plc, false, size, status);
            Assert.Equal(value, bar.Value);
            Assert.Equal(colour, bar.ColorTable);
            Assert.Equal(Text(shown), bar.Text);
        }

        // FBD programs have a maximum on FT1A models only: 10000 on the FT1A-12 VF, else 38000.
        [Theory]
        [InlineData(EnumPLCTypes.FT1A_12_VF, 5000, 50)]
        [InlineData(EnumPLCTypes.FT1A_40, 19000, 50)]
        [InlineData(EnumPLCTypes.FT1A_Touch, 9500, 25)]
        [InlineData(EnumPLCTypes.FC6A_C16, 5000, 77)]
        public void FbdSizeIsShownForFT1AModels(EnumPLCTypes plc, long size, int value)
        {
            // 5000 of 10000 gives 50, 19000 of 38000 gives 50, and 9500 of 38000 gives 25. The
            // last model has no FBD maximum, so the bar keeps the preset 77.
            Assert.Equal(value, Show(plc, true, size, Status.Normal).Value);
        }

        [Fact]
        public void WithoutAProgramTheLadderBarKeepsItsState()
        {
            // With the project closed, the call leaves the preset 77 in place.
            Assert.Equal(77, Show(EnumPLCTypes.FC6A_C16, false, 16000, Status.Normal, false).Value);
        }
    }
}
