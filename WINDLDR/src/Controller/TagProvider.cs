using System;
using System.Collections.Generic;
using WindLDR.CommonInterfaces.TagManager;

namespace WindLDR.TagManager
{
    /// <summary>
    /// The symbol tables by ID, and the cell that the tag editor is told to select.
    /// </summary>
    public class TagProvider : ITagProvider
    {
        private readonly Dictionary<int, ISymbolTable> symbolTables = new Dictionary<int, ISymbolTable>();

        public event EventHandler<TagEventArgs> ChangeCurrentCell;

        /// <summary>
        /// The table with the ID, null when there is none.
        /// </summary>
        public ISymbolTable GetSymbolTable(int symbolTableId)
        {
            ISymbolTable symbolTable;
            return symbolTables.TryGetValue(symbolTableId, out symbolTable) ? symbolTable : null;
        }

        /// <summary>
        /// Adds the table, replacing one with the same ID.
        /// </summary>
        public void AddSymbolTable(ISymbolTable symbolTable)
        {
            symbolTables[symbolTable.SymbolTableID] = symbolTable;
        }

        public void DeleteSymbolTable(int symbolTableId)
        {
            symbolTables.Remove(symbolTableId);
        }

        public void RaiseChangeCurrentCell(int rowIndex, int columnIndex)
        {
            ChangeCurrentCell?.Invoke(this, new TagEventArgs { RowIndex = rowIndex, ColumnIndex = columnIndex });
        }
    }
}
