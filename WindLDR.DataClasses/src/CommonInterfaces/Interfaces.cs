using System.Drawing;

namespace WindLDR.CommonInterfaces
{
    /// <summary>
    /// The messages of a compile.
    /// </summary>
    public interface IMessageList
    {
        int Count();

        IError GetMessage(int index);
    }

    /// <summary>
    /// One compile message and where it is on its rung.
    /// </summary>
    public interface IError
    {
        Point ErrorMousePoint { get; set; }

        int RungIndex { get; }

        Point ErrorPositionOnRung { get; }
    }

    /// <summary>
    /// A host connection that fills the operand lists from a tag file.
    /// </summary>
    public interface IComCommunicator
    {
        void RefreshOperandCombo(string tagFileName);
    }
}

namespace WindLDR.CommonInterfaces.Serialization
{
    public interface ISerializer
    {
        void ReadRungParamters();
    }
}

namespace WindLDR.CommonInterfaces.DialogManager
{
    public delegate void delUpdateScreen();
}
