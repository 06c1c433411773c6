/*
 * Runs each saved model name through the two conversions the start applies: the older-name
 * mapping, then the display-name lookup. It then checks both the display name and the model enum
 * parsed back from it. The lookup ignores case, and an unknown name falls back to a fixed model.
 */
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using Xunit;

namespace WindLDR.Tests.Globals
{
    public class PLCNameTests
    {
        // A saved model name as the start reads it: old names converted, then the display name.
        [Theory]
        [InlineData("FC6A-ML", "FC6A-C16", EnumPLCTypes.FC6A_C16)]
        [InlineData("FC6A-MN", "FC6A-C40 CAN", EnumPLCTypes.FC6A_C40_CAN)]
        [InlineData("FC6A-HN", "FC6A-D32", EnumPLCTypes.FC6A_D32)]
        [InlineData("ft1a touch", "FT1A Touch", EnumPLCTypes.FT1A_Touch)]
        [InlineData("HG5G-V", "HG5G-V", EnumPLCTypes.HG5G_V)]
        [InlineData("Unknown PLC", "OpenNet", EnumPLCTypes.OpenNet)]
        public void SavedNameGivesDisplayNameAndModel(string saved, string displayName, EnumPLCTypes plcType)
        {
            string name = GlobalFunctions.GetActualPLCDisplayName(GlobalFunctions.ConvertPLCNameToV818FromBeforeV817(saved));
            Assert.Equal(displayName, name);
            Assert.Equal(plcType, GlobalFunctions.GetEnumPLCTypeFromPLCName(name));
        }
    }
}
