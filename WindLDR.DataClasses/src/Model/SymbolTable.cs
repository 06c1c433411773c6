using System.Collections.Generic;
using WindLDR.CommonInterfaces.TagManager;

namespace WindLDR.DataClasses
{
    /// <summary>
    /// The tags of a program, and the panel editor's changes to them (TagInfoNV4 and the tags as
    /// they were before, OriginalTagInfoNV4) until the program has taken them.
    /// </summary>
    public class SymbolTable : ISymbolTable
    {
        public int SymbolTableID { get; set; }

        public List<Tag> Tags { get; set; } = new List<Tag>();

        public List<Tag> TagInfoNV4 { get; set; } = new List<Tag>();

        public List<Tag> OriginalTagInfoNV4 { get; set; } = new List<Tag>();

        public void ClearTagInfoNV4()
        {
            TagInfoNV4.Clear();
        }

        public void ClearOriginalTagInfoNV4()
        {
            OriginalTagInfoNV4.Clear();
        }
    }

    public class Tag
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }
    }
}
