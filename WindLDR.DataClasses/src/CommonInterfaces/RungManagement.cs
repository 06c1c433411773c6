using System.Collections.Generic;
using CommonInterfaces;

namespace WindLDR.CommonInterfaces.RungManagement
{
    /// <summary>
    /// A program (main program, subroutine or user macro) that an editor shows.
    /// </summary>
    public interface IProgram : IProgramEditor
    {
        /// <summary>
        /// The program that the diagram with this ID shows.
        /// </summary>
        IProgram GetCurrentProgram(int diagramId);
    }

    /// <summary>
    /// The main ladder program with its subroutines and user macros.
    /// </summary>
    public interface ILadder : IProgram
    {
        int ID { get; }

        /// <summary>
        /// The part-protected rung, -1 for none.
        /// </summary>
        int PartProtectedRung { get; }

        IEnumerable<ISubroutine> Subroutines { get; }

        IEnumerable<IUserDefineMacro> UserDefineMacros { get; }

        FC6AExpansionModulesInfo FC6AExpansionModulesInfo { get; }
    }

    public interface ISubroutine
    {
        int Number { get; }

        string Name { get; }
    }

    public interface IUserDefineMacro
    {
        int Number { get; }

        string Name { get; }
    }

    /// <summary>
    /// The expansion module list; rows 2 onward of the first list are the slots.
    /// </summary>
    public class FC6AExpansionModulesInfo
    {
        public List<List<FC6AExpansionModuleRow>> FC6AExpansionModuleList { get; set; }
    }

    public class FC6AExpansionModuleRow
    {
        public string FC6AExpansionModuleType { get; set; }
    }
}
