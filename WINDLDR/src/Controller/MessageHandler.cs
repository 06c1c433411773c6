using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WindLDR.CommonInterfaces;

namespace WindLDR.MessageHandler
{
    /// <summary>
    /// Keeps the messages of the last compile.
    /// </summary>
    public static class MessageHandler
    {
        public static string ApplicationPath { get; set; }

        internal static MessageList Messages { get; } = new MessageList();

        public static IMessageList GetCurrentMessageList()
        {
            return Messages;
        }
    }

    public class MessageList : List<CompileMessage>, IMessageList
    {
        public bool HasErrors => this.Any(message => message.IsError);

        int IMessageList.Count()
        {
            return Count;
        }

        IError IMessageList.GetMessage(int index)
        {
            return this[index];
        }
    }

    /// <summary>
    /// An error or warning of a compile; RungIndex is one-based, ErrorPositionOnRung's X is the
    /// instruction line in the rung.
    /// </summary>
    public class CompileMessage : IError
    {
        public CompileMessage(bool isError, int rungIndex, int line, string text)
        {
            IsError = isError;
            RungIndex = rungIndex;
            ErrorPositionOnRung = new Point(line, 0);
            Text = text;
        }

        public bool IsError { get; }

        public int RungIndex { get; }

        public Point ErrorPositionOnRung { get; }

        public Point ErrorMousePoint { get; set; }

        public string Text { get; }

        /// <summary>
        /// The line the info window shows, e.g. "Error: rung 3: unknown instruction XYZ".
        /// </summary>
        public override string ToString()
        {
            return (IsError ? "Error" : "Warning") + ": rung " + RungIndex + ": " + Text;
        }
    }
}
