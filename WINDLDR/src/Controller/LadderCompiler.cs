using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WindLDR.DataClasses;
using WindLDR.Globals.Structures;
using WindLDR.MessageHandler;

namespace WindLDR.LadderCompiler
{
    /// <summary>
    /// The compile of the main program that a download runs. Each instruction line is a mnemonic
    /// and its operands; an unknown mnemonic, a wrong operand count or a malformed operand is an
    /// error, an operand that the function area settings reserve is a warning.
    /// </summary>
    public static class Compiler
    {
        // Mnemonic: operand count and size in words.
        private static readonly Dictionary<string, int[]> Instructions = new Dictionary<string, int[]>
        {
            { "LOD", new[] { 1, 1 } }, { "LODN", new[] { 1, 1 } }, { "AND", new[] { 1, 1 } }, { "ANDN", new[] { 1, 1 } },
            { "OR", new[] { 1, 1 } }, { "ORN", new[] { 1, 1 } }, { "ANDLOD", new[] { 0, 1 } }, { "ORLOD", new[] { 0, 1 } },
            { "OUT", new[] { 1, 1 } }, { "OUTN", new[] { 1, 1 } }, { "SET", new[] { 1, 1 } }, { "RST", new[] { 1, 1 } },
            { "MOV(W)", new[] { 2, 3 } }, { "ADD(W)", new[] { 3, 4 } }, { "SUB(W)", new[] { 3, 4 } }, { "END", new[] { 0, 1 } }
        };

        // Device letter(s), number and an optional register bit: I0000, M8117, D0100.15.
        private static readonly Regex Operand = new Regex(@"^([A-Z]{1,2})(\d{1,5})(?:\.(\d{1,2}))?$");

        /// <summary>
        /// Compiles the program's rungs into MessageHandler's list (cleared first) and sets the
        /// program's size, the sum of the sizes of its known instructions.
        /// </summary>
        public static void Compile(Ladder program, IEnumerable<UsedDeviceAddress> reserved)
        {
            MessageList messages = MessageHandler.MessageHandler.Messages;
            messages.Clear();
            var reservedBy = new Dictionary<string, string>();
            foreach (UsedDeviceAddress address in reserved)
            {
                reservedBy[Normalize(address.Address) ?? string.Empty] = address.SettingName;
            }
            long size = 0;
            for (int rung = 0; rung < program.Rungs.Count; rung++)
            {
                List<string> lines = program.Rungs[rung].Lines;
                for (int line = 0; line < lines.Count; line++)
                {
                    string[] parts = lines[line].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    Action<bool, string> add = (isError, text) => messages.Add(new CompileMessage(isError, rung + 1, line, text));
                    int[] instruction;
                    if (parts.Length == 0)
                    {
                        continue;
                    }
                    if (!Instructions.TryGetValue(parts[0], out instruction))
                    {
                        add(true, "unknown instruction " + parts[0]);
                        continue;
                    }
                    size += instruction[1];
                    if (parts.Length - 1 != instruction[0])
                    {
                        add(true, parts[0] + " takes " + instruction[0] + " operand(s)");
                    }
                    foreach (string operand in parts.Skip(1))
                    {
                        string key = Normalize(operand), setting;
                        if (key == null)
                        {
                            add(true, "malformed operand " + operand);
                        }
                        else if (reservedBy.TryGetValue(key, out setting))
                        {
                            add(false, operand + " is used by the function area settings (" + setting + ")");
                        }
                    }
                }
            }
            program.ProgramSize = size;
        }

        /// <summary>
        /// The address without leading zeros ("D0100.05" is "D100.5"), null when it is malformed.
        /// </summary>
        private static string Normalize(string address)
        {
            Match match = Operand.Match(address);
            return match.Success
                ? match.Groups[1].Value + int.Parse(match.Groups[2].Value) + (match.Groups[3].Success ? "." + int.Parse(match.Groups[3].Value) : string.Empty)
                : null;
        }
    }
}
