/*
 * Pins the helper rules that the function area listings depend on. It covers operand increments,
 * bit carries, word joining, Modbus function data types, reading a raw packed operand, and looking
 * up texts by key with English fallback.
 */
using System;
using WindLDR.DataClasses.PLCs;
using WindLDR.DataClasses.PLCs.FunctionAreaSettings;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.ResourceManagement;
using Xunit;

namespace WindLDR.Tests.DataClasses
{
    /// <summary>
    /// The rules the function area settings rest on: operand arithmetic, Modbus data types, raw
    /// operands and the texts by key.
    /// </summary>
    public class OperandRulesTests
    {
        [Theory]
        [InlineData("D0100", 3u, "D0103")]
        [InlineData("D9999", 1u, "D10000")]
        [InlineData("M0007", 1u, "M0010")]
        [InlineData("I0017", 1u, "I0020")]
        [InlineData("Q0005", 10u, "Q0017")]
        [InlineData("M60", 0u, "M0060")]
        [InlineData("D0100.15", 1u, "D0101.00")]
        [InlineData("D910.00", 17u, "D0911.01")]
        public void IncrementOperandCountsInTheDevicesBase(string operand, uint offset, string expected)
        {
            Assert.Equal(expected, GlobalFunctions.IncrementOperand(operand, offset));
        }

        [Fact]
        public void BitsLongsAndPaddingFollowTheOperandRules()
        {
            // Bit 15 plus 2 wraps past the sixteen bits of a word, giving word 101 bit 1.
            int word = 100, bit = 15;
            GlobalFunctions.IncrementBitAddress(EnumOperandTypes.DATA_REGISTER, ref word, ref bit, 2);

            Assert.Equal((101, 1), (word, bit));
            // The first argument is the low word and the second the high word.
            Assert.Equal(0x00010002u, GlobalFunctions.MakeLong(0x0002, 0x0001));
            Assert.Equal(0xFFFFFFFEu, GlobalFunctions.MakeLong(0xFFFE, 0xFFFF));
            Assert.Equal("D0123", GlobalFunctions.ConvertStringIntoAllocationNumberFormat("D123"));
        }

        [Theory]
        [InlineData(1, EnumDataTypes.BIT)]
        [InlineData(2, EnumDataTypes.BIT)]
        [InlineData(5, EnumDataTypes.BIT)]
        [InlineData(15, EnumDataTypes.BIT)]
        [InlineData(3, EnumDataTypes.WORD)]
        [InlineData(4, EnumDataTypes.WORD)]
        [InlineData(6, EnumDataTypes.WORD)]
        [InlineData(16, EnumDataTypes.WORD)]
        [InlineData(0, EnumDataTypes.NULL)]
        [InlineData(7, EnumDataTypes.NULL)]
        public void ModbusFunctionGivesItsDataType(byte function, EnumDataTypes expected)
        {
            // Functions 0x81 and 0x83 in the master tables reduce to 1 and 3 here only if bit 7 is
            // masked off.
            Assert.Equal(expected, ModbusComSettingInfo.GetDataType(function));
        }

        [Theory]
        [InlineData('D', 100u, "D0100")]
        [InlineData('M', 10u, "M0010")]
        [InlineData('I', 3u, "I0003")]
        public void RawOperandGivesItsMnemonic(char device, uint number, string expected)
        {
            byte[] data = new byte[8];
            // The packed operand is written little-endian at offset 4. The call reads it there and
            // advances the index by four, to 8.
            BitConverter.GetBytes((uint)device << 24 | number).CopyTo(data, 4);
            int index = 4;

            Assert.Equal(expected, new PLCFC6ABrick().GetMnemonicOperand(data, 0, ref index, 0));
            Assert.Equal(8, index);
        }

        [Fact]
        public void TextsComeByKeyWithEnglishForAMissingLanguage()
        {
            XMLResourceManager.SetLanguage("XX");

            // An unknown language gives English texts. A missing key returns the key itself,
            // unless a default text is passed.
            Assert.Equal("User Protocol", XMLResourceManager.Default.GetMLString("IDS_USER_PROTOCOL"));
            Assert.Equal("NO_SUCH_KEY", XMLResourceManager.Default.GetMLString("NO_SUCH_KEY"));
            Assert.Equal("fallback", XMLResourceManager.Default.GetMLString("NO_SUCH_KEY", "fallback"));
            XMLResourceManager.SetLanguage("EN");
        }
    }
}
