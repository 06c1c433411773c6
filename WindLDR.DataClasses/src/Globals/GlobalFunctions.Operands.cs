using System.Linq;
using WindLDR.Globals.Enums;

namespace WindLDR.Globals.Functions
{
    /// <summary>
    /// Operand arithmetic: an operand is a device letter and a number of at least four digits,
    /// with ".bb" for a register bit ("D0100", "M0017", "D0100.15").
    /// </summary>
    public static partial class GlobalFunctions
    {
        /// <summary>
        /// The operand offset addresses further. I, Q and M relays count their last digit 0 to 7;
        /// a register bit counts 16 bits a register.
        /// </summary>
        public static string IncrementOperand(string operand, uint offset)
        {
            string device = new string(operand.TakeWhile(char.IsLetter).ToArray());
            string[] parts = operand.Substring(device.Length).Split('.');
            int number = int.Parse(parts[0]);
            if (parts.Length > 1)
            {
                int bit = int.Parse(parts[1]);
                IncrementBitAddress(EnumOperandTypes.DATA_REGISTER, ref number, ref bit, (int)offset);
                return device + number.ToString("0000") + "." + bit.ToString("00");
            }
            if (device == "I" || device == "Q" || device == "M")
            {
                int relay = number / 10 * 8 + number % 10 + (int)offset;
                number = relay / 8 * 10 + relay % 8;
            }
            else
            {
                number += (int)offset;
            }
            return device + number.ToString("0000");
        }

        /// <summary>
        /// Adds bits to a word and bit address; every operand type has 16 bits a word.
        /// </summary>
        public static void IncrementBitAddress(EnumOperandTypes operandType, ref int wordIndex, ref int bitIndex, int increment)
        {
            int bits = wordIndex * 16 + bitIndex + increment;
            wordIndex = bits / 16;
            bitIndex = bits % 16;
        }

        /// <summary>
        /// The operand with its number zero-padded to four digits ("D123" gives "D0123").
        /// </summary>
        public static string ConvertStringIntoAllocationNumberFormat(string address)
        {
            return IncrementOperand(address, 0);
        }

        public static uint MakeLong(ushort low, ushort high)
        {
            return (uint)(high << 16 | low);
        }
    }
}
