using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Structures;

namespace WindLDR.CommonInterfaces
{
    /// <summary>
    /// What the server asks of the program.
    /// </summary>
    [ServiceContract]
    public interface IWindLDRServerToWindLDR
    {
        [OperationContract]
        bool IsFBD();

        [OperationContract]
        EnumPLCTypes GetPLCType();

        [OperationContract]
        bool IsPartProtect();

        [OperationContract]
        void CompleteInitializeWindLDR();

        [OperationContract]
        void ExitWindLDR();

        /// <summary>
        /// Writes the main program beside the project file and returns the written file's path.
        /// </summary>
        [OperationContract]
        string WriteMainProgram();

        [OperationContract]
        List<ProgramInfo> GetProgramInfo();
    }
}

namespace WindLDR.Globals.Structures
{
    /// <summary>
    /// The kind, number and name of one program of a project.
    /// </summary>
    [DataContract]
    public class ProgramInfo
    {
        public enum Types
        {
            MainProgram,
            Subroutine,
            UserDefineMacro
        }

        public ProgramInfo(Types type, int number, string name)
        {
            Type = type;
            Number = number;
            Name = name;
        }

        [DataMember]
        public Types Type { get; private set; }

        [DataMember]
        public int Number { get; private set; }

        [DataMember]
        public string Name { get; private set; }
    }
}
