/*
 * Checks MainForm.EnableDisableControls on the shared main window fixture: each test puts one
 * document in the tab strip, sets the editor mode, PLC type, host application and association
 * flag, and asserts which ribbon items come out enabled. Check is the one path every test takes,
 * and the facts and theories only choose its inputs and name lists. Check resets the host and the
 * association flag afterwards but not the mode or PLC type, so each test sets those through Check.
 * The column count set in one test stays on the window for the tests after it.
 */
using System;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WINDLDR;
using Xunit;

namespace WindLDR.Tests.Program
{
    /// <summary>
    /// The ribbon state that EnableDisableControls sets for the editor mode and the document.
    /// </summary>
    [Collection(MainWindowCollection.Name)]
    public class RibbonStateTests
    {
        /// <summary>
        /// The trailing space lets the string be joined straight onto other space-separated names,
        /// in either the on or the off list.
        /// </summary>
        private const string Macros = "btnSubMenuNewUserDefinedMacro btnSubMenuImportUserDefinedMacro ";

        private readonly MainWindowFixture window;

        public RibbonStateTests(MainWindowFixture window)
        {
            this.window = window;
        }

        /// <summary>
        /// Shows the document in the only tab, sets the items (names separated by spaces) of on to
        /// disabled, of off and kept to enabled, runs EnableDisableControls and checks that on and
        /// kept are enabled and off disabled.
        /// </summary>
        private void Check(EnumEditorMode mode, LDRDocument document, string on, string off, string kept = "",
            EnumPLCTypes plc = EnumPLCTypes.FC6A_C16, TALVINIAApplications host = TALVINIAApplications.None, bool association = false)
        {
            // Empty entries are dropped, so "" or doubled spaces from joining give no names; for
            // example off "" and kept "btnNew btnClose" join to " btnNew btnClose", which gives
            // two names.
            Func<string, string[]> names = items => items.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            window.Run(() =>
            {
                // After this only the given document is in the tab strip, attached to its single
                // tab.
                TabStrip tabs = window.Field<TabStrip>("tabStrip1");
                tabs.Tabs.Clear();
                tabs.Tabs.Add(new TabItem { AttachedControl = document });
                GlobalFunctions.EditorMode = mode;
                GlobalFunctions.PLCType = plc;
                GlobalFunctions.ApplicationInvoker = host;
                GlobalFunctions.IsAssociationSimulation = association;
                // Each item starts in the opposite of its expected state, so an assertion passes
                // only if EnableDisableControls set that state. Kept items start enabled and must
                // still be enabled afterwards.
                Array.ForEach(names(on), name => window.Item(name).Enabled = false);
                Array.ForEach(names(off + " " + kept), name => window.Item(name).Enabled = true);
                // The finally block restores the host and association globals even if the call
                // throws, so later tests in the collection don't inherit them.
                try
                {
                    window.Form.EnableDisableControls();
                }
                finally
                {
                    GlobalFunctions.ApplicationInvoker = TALVINIAApplications.None;
                    GlobalFunctions.IsAssociationSimulation = false;
                }
                // The item name is the assertion message, so a failure names the item in the wrong
                // state.
                Assert.All(names(on + " " + kept), name => Assert.True(window.Item(name).Enabled, name));
                Assert.All(names(off), name => Assert.False(window.Item(name).Enabled, name));
            });
        }

        [Fact]
        public void ProgramModeEnablesTheEditingGroups()
        {
            // The off list is empty, so this fact checks only that these items get enabled.
            Check(EnumEditorMode.PROGRAM, new LDRDocument(), Macros + "ButtonBasicInstructions ButtonInsertLadderLine ButtonInsertRung ButtonGoto " +
                "ButtonReplace ButtonCut ButtonIncrementalPaste ButtonPropertySheet ButtonZoom ButtonCommentLines", "");
        }

        // The user-defined macro buttons need a model with user macros, and program mode.
        [Theory]
        [InlineData(EnumPLCTypes.HG5G_V, EnumEditorMode.PROGRAM, false, true)]
        [InlineData(EnumPLCTypes.OpenNet, EnumEditorMode.PROGRAM, false, false)]
        [InlineData(EnumPLCTypes.FC6A_D32, EnumEditorMode.PROGRAM, true, true)]
        [InlineData(EnumPLCTypes.OpenNet, EnumEditorMode.PROGRAM, true, false)]
        [InlineData(EnumPLCTypes.FC6A_D32, EnumEditorMode.CLIPBOARD, true, false)]
        public void MacroButtonsNeedAModelWithMacros(EnumPLCTypes plc, EnumEditorMode mode, bool recipe, bool enabled)
        {
            // For example, FC6A_D32 in CLIPBOARD mode with a recipe expects disabled buttons: on
            // is "" and off is Macros. HG5G_V in PROGRAM mode puts Macros in on.
            Check(mode, recipe ? new RecipeEditor() : new LDRDocument(), enabled ? Macros : "", enabled ? "" : Macros, plc: plc);
        }

        // Columns can be added up to the widest ladder and deleted down to the narrowest.
        [Theory]
        [InlineData(10, true, true)]
        [InlineData(30, false, true)]
        [InlineData(7, true, false)]
        public void ColumnButtonsFollowTheNumberOfColumns(int columns, bool addable, bool deletable)
        {
            const string add = "ButtonInsertColumn ButtonAppendColumn ", delete = "ButtonDeleteColumn ";
            // The count is set on the window before Check. With 30, the add buttons must go
            // disabled and delete must stay enabled. With 7, add stays enabled and delete goes
            // disabled.
            window.Run(() => window.Field<IntegerInput>("IntInputNoOfColumns").Value = columns);
            Check(EnumEditorMode.PROGRAM, new LDRDocument(), (addable ? add : "") + (deletable ? delete : ""), (addable ? "" : add) + (deletable ? "" : delete));
        }

        [Theory]
        [InlineData(EnumEditorMode.CLIPBOARD)]
        [InlineData(EnumEditorMode.CLIPBOARD_EDITOR)]
        public void ClipboardModesAllowSelectingAndFindingOnly(EnumEditorMode mode)
        {
            Check(mode, new LDRDocument(), "ButtonSelectCoil ButtonSelectRung ButtonGoto ButtonFindMain ButtonFindInstruction",
                "ButtonReplace ButtonInvertNONC ButtonDeleteRung ButtonDeleteColumn ButtonDelete ButtonIncrementalPaste ButtonPaste");
        }

        // A recipe editor has no ladder editing in any mode; its subroutine group follows program mode.
        [Theory]
        [InlineData(EnumEditorMode.PROGRAM)]
        [InlineData(EnumEditorMode.CLIPBOARD)]
        public void RecipeEditorDisablesLadderEditing(EnumEditorMode mode)
        {
            string groups = "ButtonBasicInstructions ButtonInsertLadderLine ButtonInsertRung ButtonGoto ButtonFindMain ButtonCopy ";
            bool program = mode == EnumEditorMode.PROGRAM;
            // In PROGRAM mode, on is Macros and off is the ladder groups. In CLIPBOARD mode, on is
            // empty and off is the groups plus Macros.
            Check(mode, new RecipeEditor(), program ? Macros : "", groups + (program ? "" : Macros));
        }

        // An expansion module editor edits coils in program mode, but no rung structure; in
        // clipboard modes it changes nothing.
        [Theory]
        [InlineData(EnumEditorMode.PROGRAM, "ButtonSelectCoil ButtonPasteMain ButtonCopy ButtonDelete ButtonDeleteSelection",
            "ButtonSelectRung ButtonBasicInstructions ButtonInsertLadderLine ButtonGoto ButtonFindMain ButtonCut ButtonEditCoil ButtonInsertRung ButtonDeleteRung")]
        [InlineData(EnumEditorMode.CLIPBOARD, "", "ButtonDelete ButtonPaste ButtonCopy ButtonSelectAll ButtonGoto")]
        [InlineData(EnumEditorMode.CLIPBOARD_EDITOR, "", "ButtonDeleteSelection ButtonPasteMain ButtonSelectRung ButtonGoto")]
        public void ExpansionModuleEditorEditsCoilsOnly(EnumEditorMode mode, string on, string off)
        {
            Check(mode, new ExpansionModuleEditor(), on, off);
        }

        // New and Close go off only in program mode under the panel editor (WNV4).
        [Theory]
        [InlineData(TALVINIAApplications.WNV4, EnumEditorMode.PROGRAM, false)]
        [InlineData(TALVINIAApplications.WNV4, EnumEditorMode.CLIPBOARD, true)]
        [InlineData(TALVINIAApplications.None, EnumEditorMode.PROGRAM, true)]
        public void PanelEditorHostDisablesNewAndClose(TALVINIAApplications host, EnumEditorMode mode, bool enabled)
        {
            const string items = "btnNew btnClose";
            // With WNV4 in PROGRAM mode, both items are in off and must go disabled. In the other
            // rows they are kept items, preset enabled, that must stay enabled.
            Check(mode, new LDRDocument(), "", enabled ? "" : items, enabled ? items : "", host: host);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AssociatedSimulationDisablesSimulationSetup(bool association)
        {
            const string setup = "ButtonSimulationSetup";
            // With the association on, the setup button is in off and must go disabled. With it
            // off, the button is kept and must stay enabled.
            Check(EnumEditorMode.PROGRAM, new LDRDocument(), "", association ? setup : "", association ? "" : setup, association: association);
        }
    }
}
