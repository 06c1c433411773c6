using System;

namespace WindLDR.CommonInterfaces.TagManager
{
    /// <summary>
    /// Keeps the symbol tables by ID and reports the cell selected in the tag editor.
    /// </summary>
    public interface ITagProvider
    {
        event EventHandler<TagEventArgs> ChangeCurrentCell;

        ISymbolTable GetSymbolTable(int symbolTableId);

        void AddSymbolTable(ISymbolTable symbolTable);

        void DeleteSymbolTable(int symbolTableId);
    }

    public class TagEventArgs : EventArgs
    {
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }
    }
}
