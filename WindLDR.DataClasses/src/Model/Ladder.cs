using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommonInterfaces;
using WindLDR.CommonInterfaces.RungManagement;
using WindLDR.CommonInterfaces.TagManager;
using WindLDR.DataClasses.PLCs;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;

namespace WindLDR.DataClasses
{
    /// <summary>
    /// A project: the main ladder program, its subroutines and user macros, its PLC with the
    /// symbol table, the Modbus requests and the expansion module list. Saved as XML (.pjw; the
    /// panel editor's project.cod has the same form).
    /// </summary>
    public class Ladder : ILadder
    {
        /// <summary>
        /// Diagram IDs: 0 is the main program, a subroutine's is its number, a user macro's is
        /// MacroDiagramBase + its number.
        /// </summary>
        public const int MacroDiagramBase = 1000;

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Ladder));

        public static ITagProvider TagManager { get; set; }

        public int ID { get; set; }

        public int PartProtectedRung { get; set; } = -1;

        public int Endian { get; set; }

        public long ProgramSize { get; set; }

        [XmlIgnore]
        public string FileName { get; set; }

        public PLC Plc { get; set; }

        /// <summary>
        /// The PLC's symbol table. Declared after Plc, so that loading sets the PLC first and then
        /// links the loaded table to it.
        /// </summary>
        public SymbolTable SymbolTable
        {
            get => Plc.SymbolTable as SymbolTable;
            set => Plc.SymbolTable = value;
        }

        public List<Rung> Rungs { get; set; } = new List<Rung>();

        public List<Subroutine> Subroutines { get; set; } = new List<Subroutine>();

        public List<UserDefineMacro> UserDefineMacros { get; set; } = new List<UserDefineMacro>();

        public List<ModbusRequest> ModbusRequests { get; set; } = new List<ModbusRequest>();

        public FC6AExpansionModulesInfo FC6AExpansionModulesInfo { get; set; }

        IEnumerable<ISubroutine> ILadder.Subroutines => Subroutines;

        IEnumerable<IUserDefineMacro> ILadder.UserDefineMacros => UserDefineMacros;

        public IPLC GetPlc()
        {
            return Plc;
        }

        /// <summary>
        /// The Modbus requests by key; each value is the request's List&lt;ushort&gt;.
        /// </summary>
        public Hashtable GetModbusInfo()
        {
            var info = new Hashtable();
            foreach (ModbusRequest request in ModbusRequests)
            {
                info[request.Key] = request.Values;
            }
            return info;
        }

        /// <summary>
        /// The program of a diagram (see MacroDiagramBase), null if there is none.
        /// </summary>
        public IProgram GetCurrentProgram(int diagramId)
        {
            if (diagramId == 0)
            {
                return this;
            }
            if (diagramId >= MacroDiagramBase)
            {
                return UserDefineMacros.FirstOrDefault(m => m.Number == diagramId - MacroDiagramBase);
            }
            return Subroutines.FirstOrDefault(s => s.Number == diagramId);
        }

        /// <summary>
        /// A new program for a PLC model: one empty rung, an empty symbol table with ID -1 and, for
        /// FC6A and HGxG_V, the expansion list with its two header rows.
        /// </summary>
        public static Ladder Create(EnumPLCTypes plcType)
        {
            var ladder = new Ladder { ID = -1, Plc = PLC.Create(plcType) };
            ladder.SymbolTable = new SymbolTable { SymbolTableID = -1 };
            ladder.Rungs.Add(new Rung());
            if (GlobalFunctions.IsFC6A(plcType) || GlobalFunctions.IsHGxG_V(plcType))
            {
                var header = new List<FC6AExpansionModuleRow>
                {
                    new FC6AExpansionModuleRow { FC6AExpansionModuleType = string.Empty },
                    new FC6AExpansionModuleRow { FC6AExpansionModuleType = string.Empty }
                };
                ladder.FC6AExpansionModulesInfo = new FC6AExpansionModulesInfo
                {
                    FC6AExpansionModuleList = new List<List<FC6AExpansionModuleRow>> { header }
                };
            }
            return ladder;
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                Serializer.Serialize(stream, this);
            }
            FileName = path;
        }

        public static Ladder Load(string path)
        {
            Ladder ladder;
            using (FileStream stream = File.OpenRead(path))
            {
                ladder = (Ladder)Serializer.Deserialize(stream);
            }
            ladder.FileName = path;
            foreach (SubProgram program in ladder.Subroutines.Concat<SubProgram>(ladder.UserDefineMacros))
            {
                program.Parent = ladder;
            }
            return ladder;
        }
    }

    /// <summary>
    /// One rung: instruction lines, each a mnemonic and its operands separated by spaces
    /// ("LOD I0000", "MOV(W) D0010 D0020").
    /// </summary>
    public class Rung
    {
        public List<string> Lines { get; set; } = new List<string>();

        public string Comment { get; set; }
    }

    /// <summary>
    /// A subroutine or user macro: numbered, named rungs that use the main program's PLC.
    /// </summary>
    public abstract class SubProgram : IProgram
    {
        public int Number { get; set; }

        public string Name { get; set; }

        public List<Rung> Rungs { get; set; } = new List<Rung>();

        /// <summary>
        /// The main program; set by Load and by whoever adds the subprogram.
        /// </summary>
        [XmlIgnore]
        public Ladder Parent { get; set; }

        public long ProgramSize => Parent.ProgramSize;

        public string FileName => Parent.FileName;

        public IPLC GetPlc()
        {
            return Parent.GetPlc();
        }

        public Hashtable GetModbusInfo()
        {
            return Parent.GetModbusInfo();
        }

        public IProgram GetCurrentProgram(int diagramId)
        {
            return Parent.GetCurrentProgram(diagramId);
        }
    }

    public class Subroutine : SubProgram, ISubroutine
    {
    }

    public class UserDefineMacro : SubProgram, IUserDefineMacro
    {
    }

    /// <summary>
    /// One Modbus request record: its number and its values.
    /// </summary>
    public class ModbusRequest
    {
        public int Key { get; set; }

        public List<ushort> Values { get; set; } = new List<ushort>();
    }
}
