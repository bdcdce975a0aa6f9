using System.Collections.Generic;
using System.IO;
using Jint;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.RegValue;

namespace Nova.DMLayer.Object.ChipManager
{
    /// <summary>
    /// Runs the driver chips' scripts, Chips/&lt;chip type&gt;.js beside this assembly.
    /// </summary>
    public class ChipManager
    {
        /// <summary>
        /// Runs the named function of the chip's script and returns its result as a .NET object.
        /// </summary>
        public object CallToJs(ModuleChipType chipType, string functionName)
        {
            string folder = Path.GetDirectoryName(typeof(ChipManager).Assembly.Location);
            string script = File.ReadAllText(Path.Combine(folder, "Chips", chipType + ".js"));
            return new Engine().Execute(script).Invoke(functionName).ToObject();
        }
    }

    public static class ChipRegisterOperate
    {
        /// <summary>
        /// Red, green and blue of each group, 16 bits little-endian each, 6 bytes a group.
        /// </summary>
        public static byte[] ChipRegValuesToBytes(List<RegValueGroup> regValueGroups)
        {
            byte[] data = new byte[regValueGroups.Count * 6];
            for (int i = 0; i < regValueGroups.Count; i++)
            {
                ushort[] values = { regValueGroups[i].Red, regValueGroups[i].Green, regValueGroups[i].Blue };
                for (int j = 0; j < 3; j++)
                {
                    data[i * 6 + j * 2] = (byte)(values[j] & 0xFF);
                    data[i * 6 + j * 2 + 1] = (byte)(values[j] >> 8);
                }
            }
            return data;
        }
    }
}
