/*
 * Builds a project that touches every saved part, writes it to a .pjw file in the temp folder and
 * loads it back. Each part must survive the round trip. The load also wires up objects that are
 * not saved directly: the PLC object of the model, its function area settings, and a symbol table
 * shared with the PLC.
 */
using System.Collections.Generic;
using System.IO;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.DataClasses;
using WindLDR.DataClasses.PLCs;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using Xunit;

namespace WindLDR.Tests.Model
{
    public class LadderTests
    {
        [Fact]
        public void SavedProjectLoadsBackWhole()
        {
            // Create gives at least one rung, and the first expansion module list already holds
            // two rows, since the added row is read back at index 2.
            Ladder ladder = Ladder.Create(EnumPLCTypes.FC6A_C40_CAN);
            ladder.Rungs[0].Lines.AddRange(new[] { "LOD I0000", "OUT Q0000" });
            ladder.Rungs[0].Comment = "start";
            ladder.Subroutines.Add(new Subroutine { Number = 1, Name = "Init", Rungs = { new Rung { Lines = { "MOV(W) D0010 D0020" } } } });
            ladder.UserDefineMacros.Add(new UserDefineMacro { Number = 2, Name = "Mac" });
            ladder.SymbolTable.Tags.Add(new Tag { Address = "I0000", Name = "Start", Comment = "button" });
            ((FAS_FC6A)ladder.Plc.FunctionAreaSettings).StopInput = 3;
            // This request is read back below through the first subroutine's GetModbusInfo under
            // key 4.
            ladder.ModbusRequests.Add(new ModbusRequest { Key = 4, Values = { 1, 2, 300 } });
            ladder.FC6AExpansionModulesInfo.FC6AExpansionModuleList[0].Add(new FC6AExpansionModuleRow { FC6AExpansionModuleType = "FC6A-N08B1" });
            string path = Path.Combine(Path.GetTempPath(), "LadderTests.pjw");

            ladder.Save(path);
            Ladder loaded = Ladder.Load(path);

            Assert.Equal(path, loaded.FileName);
            Assert.Equal(new[] { "LOD I0000", "OUT Q0000" }, loaded.Rungs[0].Lines);
            Assert.Equal("start", loaded.Rungs[0].Comment);
            Assert.Equal("MOV(W) D0010 D0020", loaded.Subroutines[0].Rungs[0].Lines[0]);
            Assert.Equal("Mac", loaded.UserDefineMacros[0].Name);
            Assert.IsType<PLCFC6ABrick>(loaded.Plc);
            Assert.Equal(3, ((FAS_FC6A)loaded.Plc.GetFunctionAreaSettings()).StopInput);
            // After the load, the ladder and its PLC hold the same table object, with ID -1.
            Assert.Same(loaded.SymbolTable, loaded.GetPlc().SymbolTable);
            Assert.Equal(-1, loaded.GetPlc().SymbolTable.SymbolTableID);
            Assert.Equal("Start", loaded.SymbolTable.Tags[0].Name);
            Assert.Equal(new List<ushort> { 1, 2, 300 }, loaded.Subroutines[0].GetModbusInfo()[4]);
            Assert.Equal("FC6A-N08B1", loaded.FC6AExpansionModulesInfo.FC6AExpansionModuleList[0][2].FC6AExpansionModuleType);
            // None was set before saving, and the load gives -1.
            Assert.Equal(-1, loaded.PartProtectedRung);
        }
    }
}
