/*
 * Drives the compiler directly on a built ladder and also through the main window. It checks the
 * messages left in the MessageHandler list, the program size stored on the ladder, and the error
 * status that the main controller derives from size and compile result. The window tests share the
 * MainWindowFixture collection, so they run one after another on its UI thread and see the project
 * it last opened.
 */
using System.Linq;
using WindLDR.DataClasses;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using WindLDR.LadderCompiler;
using WINDLDR;
using Xunit;
using Status = WINDLDR.MainForm.PROGRAM_SIZE_STATUS;

namespace WindLDR.Tests.Program
{
    /// <summary>
    /// The compile that opening or downloading a project runs, and the program's error status.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class CompileTests
    {
        private readonly MainWindowFixture window;

        public CompileTests(MainWindowFixture window)
        {
            this.window = window;
        }

        // Rungs separated by '|', lines by ';'. The settings reserve I5 (the stop input).
        [Theory]
        [InlineData("LOD I0000;AND M8117;OUT Q0012|LOD D0100.15;END", 5, "")]
        [InlineData("LOD I0000|XYZ I0001", 1, "Error: rung 2: unknown instruction XYZ")]
        [InlineData("LOD I00X0;OUT 100", 2, "Error: rung 1: malformed operand I00X0|Error: rung 1: malformed operand 100")]
        [InlineData("MOV(W) D0100", 3, "Error: rung 1: MOV(W) takes 2 operand(s)")]
        [InlineData("LOD I0005;OUT I0050", 2, "Warning: rung 1: I0005 is used by the function area settings (")]
        public void CompileChecksEachInstruction(string rungs, long size, string messages)
        {
            Ladder ladder = Ladder.Create(EnumPLCTypes.FC6A_C16);
            ladder.Rungs.Clear();
            // Each '|' part becomes a rung and each ';' part one of its lines, so the first case
            // gives two rungs of three and two lines.
            ladder.Rungs.AddRange(rungs.Split('|').Select(rung => new Rung { Lines = rung.Split(';').ToList() }));
            var settings = (FAS_FC6A)ladder.Plc.FunctionAreaSettings;
            // GetUsedDeviceAddress below reads this setting, so it must be set before the compile.
            settings.StopInput = 5;

            // The compile leaves only its own messages in the current list and sets
            // ladder.ProgramSize even when it reports errors.
            Compiler.Compile(ladder, settings.GetUsedDeviceAddress(ladder));

            var list = MessageHandler.MessageHandler.GetCurrentMessageList();
            // RemoveEmptyEntries turns the empty expectation into an empty array, so a clean
            // compile must leave no message at all.
            string[] expected = messages.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(expected.Length, list.Count());
            for (int i = 0; i < expected.Length; i++)
            {
                // StartsWith leaves the text after '(' in the warning unchecked.
                Assert.StartsWith(expected[i], list.GetMessage(i).ToString());
            }
            // The first case totals 5, one for each instruction. The unknown XYZ adds nothing, so
            // the second case gives 1. MOV(W) with a missing operand still counts 3.
            Assert.Equal(size, ladder.ProgramSize);
        }

        [Fact]
        public void ErrorPointsAtItsRungAndInstruction()
        {
            // Opening runs the compile, so the XYZ in the second rung leaves the first message.
            window.Run(() => window.Form.OpenProject(FileMenuCommandTests.SaveProject("Point.pjw", EnumPLCTypes.FC6A_C16, "LOD I0000", "LOD I0000;XYZ")));
            var error = MessageHandler.MessageHandler.GetCurrentMessageList().GetMessage(0);

            // RungIndex counts from 1, hence the minus one when it is passed to the screen-point
            // conversion.
            Assert.Equal(2, error.RungIndex);
            Assert.Equal(new System.Drawing.Point(80, 20), WindLDR.ScreenEntityManager.CoordinatesConverstion.GetScreenPointFromLogicalPoint(
                (WindLDR.CommonInterfaces.RungManagement.IProgram)MainController.Instance.GetMainProgram(), error.RungIndex - 1, error.ErrorPositionOnRung));
        }

        // OpenNet allows 15000 words; FT1J 19000, shown in bytes (both sizes doubled).
        [Theory]
        [InlineData(EnumPLCTypes.OpenNet, 15000, "LOD I0000", Status.Normal)]
        [InlineData(EnumPLCTypes.OpenNet, 15001, "LOD I0000", Status.SizeOverError)]
        [InlineData(EnumPLCTypes.FT1J_Touch, 19000, "LOD I0000", Status.Normal)]
        [InlineData(EnumPLCTypes.FT1J_Touch, 19001, "LOD I0000", Status.SizeOverError)]
        [InlineData(EnumPLCTypes.OpenNet, 1, "XYZ", Status.OtherError)]
        public void ErrorStatusComesFromSizeAndCompile(EnumPLCTypes plc, long size, string line, Status status)
        {
            // The size is overwritten after opening, so the stored size alone decides between
            // Normal and SizeOverError.
            string path = FileMenuCommandTests.SaveProject("Size.pjw", plc, line);

            Assert.Equal(status, window.Run(() =>
            {
                window.Form.OpenProject(path);
                ((Ladder)MainController.Instance.GetMainProgram()).ProgramSize = size;
                // The size is compared with the model's maximum, so 15001 against 15000 gives
                // SizeOverError. A compile error gives OtherError even at size 1.
                return MainController.Instance.GetProgramErrorStatus();
            }));
        }
    }
}
