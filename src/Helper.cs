/*
 * Prepares byte buffers for a scan board. It can pad a buffer to a 16-byte boundary, and it can
 * write layout fields into a parameter array. Which fields are written depends on the driver chip
 * type of the first module. Two other methods turn a hex string into a fixed-size buffer, with
 * each 4-byte group reversed.
 */
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using System;
using System.Collections.Generic;

namespace ScanBoardAccessor
{
    public class Helper
    {
        /// <summary>
        /// Append 16 Data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetAppend16Data(byte[] data)
        {
            // Null or empty input gives null, not an empty array.
            if (data == null || data.Length == 0)
            {
                return null; 
            }

            ////把数据扩展为16的整数倍
            int oldMod16 = data.Length % 16;
            // An already aligned buffer is returned as the same instance, with no copy made.
            if (oldMod16 == 0)
            {
                return data;
            }

            // This is the padding size. For example, a 20-byte input has remainder 4, so 12 zero
            // bytes are appended and the result is 32 bytes.
            oldMod16 = 16 - oldMod16;
            return ArrayUtils.Append<byte>(data, new byte[oldMod16]);
        }

        #region  布局参数从BYTE数组给扫描板
        /// <summary>
        ///  布局参数从BYTE数组给扫描板
        /// </summary>
        /// <param name="scan"></param>
        /// <param name="data"></param>
        public static void ToArray(ReceiverCard scan, ref byte[] data)
        {
            // Only ModuleInfos[0].DriverChipType picks a branch, and any other chip type leaves
            // data unchanged. The first branch writes indexes up to 142 and the second up to 368,
            // so data must be at least that long.
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == 194
            || scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == 247
            || scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == 300)
            {
                int length = scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length;
                int[] dataGroupInModuleArray = new int[length];

                for (int i = 0; i < length; i++)
                {
                    dataGroupInModuleArray[i] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[i].ModuleGroupInfoArr[0].DataGroupInCabinet;
                }

                // search returns how many modules share the most common DataGroupInCabinet value,
                // not the largest group number. For groups {1,1,2} it returns 2, and that count
                // times the first module's DriverChipNum becomes byte 60, truncated to 8 bits.
                int maxDataGroup = search(dataGroupInModuleArray);
                // Driver points per chip times three is stored low byte first at indexes 50–51, so
                // only its low 16 bits survive.
                int shiftNumber = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].OneChipDriverPointNum * 3;

                data[50] = (byte)shiftNumber;
                data[51] = (byte)(shiftNumber >> 8);
                data[93] = (byte)scan.ConstData.CapabilityParam.MaxGamma;
                data[94] = (byte)(scan.ConstData.CapabilityParam.MaxGamma >> 8);

                data[130] = 0;//OutputCFRGB
                data[142] = 255;

                //重新计算获取ICRAM个数 
                data[60] = (byte)(maxDataGroup * scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupDriverChipNumPairArray[0].DriverChipNum);
            }
            else if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == 176
                || scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == 369)
            {
                int length = scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length;
                int[] dataGroupInModuleArray = new int[length];

                for (int i = 0; i < length; i++)
                {
                    dataGroupInModuleArray[i] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[i].ModuleGroupInfoArr[0].DataGroupInCabinet;
                }

                // ICNumber is PointCountPerDriver divided by 20, rounded up. For example, 45 gives
                // 2 remainder 5, so the result is 3 and ShiftUnitCount is 48. Both values are
                // written back into the card object, not only into data.
                int lastQuantity = (int)(scan.ConstData.CapabilityParam.PointCountPerDriver % 20);
                scan.ConstData.CapabilityParam.ICNumber = (byte)(scan.ConstData.CapabilityParam.PointCountPerDriver / 20 + ((lastQuantity > 0) ? 1 : 0));
                scan.ConstData.CapabilityParam.ShiftUnitCount = scan.ConstData.CapabilityParam.ICNumber * 16u;

                data[368] = scan.ConstData.CapabilityParam.ICNumber;

                // Writes the low 16 bits of ShiftUnitCount, low byte first.
                data[50] = (byte)scan.ConstData.CapabilityParam.ShiftUnitCount;
                data[51] = (byte)(scan.ConstData.CapabilityParam.ShiftUnitCount >> 8);


                data[61] = 0;
                // At this point the high nibble of byte 61 is 0x50 when ChannelOutputEnable8081 is
                // set, and 0 otherwise.
                if (scan.ConstData.CapabilityParam.ChannelOutputEnable8081)
                {
                    data[61] = 0x50;
                }

                data[130] = 0;//OutputCFRGB
                int CCT_Value = scan.ConstData.CapabilityParam.ChannelCloseTime8081 - 4;
                // The high nibble set above is kept, and ChannelCloseTime8081 minus 4 is split
                // across bytes 61 (bits 16–19), 60 (bits 8–15) and 59 (bits 0–7). For example,
                // 0x1238 gives 0x1234, so the low nibble of 61 is 0, byte 60 is 0x12 and byte 59
                // is 0x34.
                data[61] = (byte)((data[61] & 0xF0) | ((CCT_Value >> 16) & 0x0F));
                data[60] = (byte)((CCT_Value >> 8) & 0xFF);
                data[59] = (byte)(CCT_Value & 0xFF);

                data[363] = 0;//5PULSE
            }
        }

        /// <summary>
        /// search
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static int search(int[] arr)
        {
            // Each distinct value is counted once by a full scan of the array, and the highest
            // count wins. An empty array gives 0.
            int length = arr.Length;
            int maxcount = 0;
            List<int> alreadysearch = new List<int>();

            // The loop header has no increment, so both paths advance i themselves.
            for (int i = 0; i < length; )
            {
                // Skipping values already counted avoids rescanning duplicates.
                if (alreadysearch.Contains(arr[i]))
                {
                    i++;
                    continue;
                }

                int count = 0;

                for (int j = 0; j < length; j++)
                {
                    if (arr[i] == arr[j])
                    {
                        count++;
                    }
                }

                if (count > maxcount)
                {
                    maxcount = count;
                }
                alreadysearch.Add(arr[i]);
                i++;
            }
            return maxcount;
        }
        #endregion

        /// <summary>
        /// GetBytesFromString  第一字符关键在前， 应该去掉不能接收回显数据
        /// </summary>
        /// <param name="IcRamString"></param>
        public static byte[] GetBytesFromString(string IcRamString)
        {
            //定义总IC_RAM 数据长度为64*8为512；512个字符
            byte[] byteBuffer = new byte[512];            //定义临时IC Ram 数据包各个数性为16进制
            // Two hex characters make one byte. With an odd length, the last character is ignored.
            byte[] tempBuffer = new byte[IcRamString.Length / 2];            //将日志记录的数据进行转换
            for (int i = 0; i < tempBuffer.Length; i++)
            {
                //将IC_RAM数据转换到
                tempBuffer[i] = Convert.ToByte(IcRamString.Substring(i * 2, 2), 16);
            }
            // Each group of four bytes is reversed, so 01 02 03 04 becomes 04 03 02 01. The parsed
            // byte count must be a multiple of four to keep i + 3 in range.
            for (int i = 0; i < tempBuffer.Length; i = i + 4)
            {
                byte btTemp = tempBuffer[i];
                tempBuffer[i] = tempBuffer[i + 3];
                tempBuffer[i + 3] = btTemp;
                btTemp = tempBuffer[i + 1];
                tempBuffer[i + 1] = tempBuffer[i + 2];
                tempBuffer[i + 2] = btTemp;

            }
            //将临时存储得值，置于需要的地方 //超出长度导致会出现数据未接收完成，需要增加长度
            for (int i = 0; i < IcRamString.Length / 2; i++)
            {
                //将IC_RAM数据转换到
                byteBuffer[i] = tempBuffer[i];
            }
            // Parsed bytes fill the start of the 512-byte buffer and the rest stays zero. The
            // input may hold at most 1024 hex characters for the copy to fit.
            return byteBuffer;
        }

        /// <summary>
        /// GetBytesFromString  第一字符关键在前， 应该去掉不能接收回显数据
        /// </summary>
        /// <param name="IcRamString"></param>
        public static byte[] GetBytesFromStringLen100(string IcRamString)
        {
            // The same parsing and byte swap as GetBytesFromString, but into a 256-byte buffer.
            byte[] byteBuffer = new byte[256];
            byte[] tempBuffer = new byte[IcRamString.Length / 2];
            for (int i = 0; i < tempBuffer.Length; i++)
            {
                //将IC_RAM数据转换到
                tempBuffer[i] = Convert.ToByte(IcRamString.Substring(i * 2, 2), 16);
            }
            // The parsed byte count must again be a multiple of four.
            for (int i = 0; i < tempBuffer.Length; i = i + 4)
            {
                byte btTemp = tempBuffer[i];
                tempBuffer[i] = tempBuffer[i + 3];
                tempBuffer[i + 3] = btTemp;
                btTemp = tempBuffer[i + 1];
                tempBuffer[i + 1] = tempBuffer[i + 2];
                tempBuffer[i + 2] = btTemp;

            }
            for (int i = 0; i < IcRamString.Length / 2; i++)
            {
                // Copying stops at 256 bytes, so longer input is cut off instead of overrunning
                // the buffer.
                if (i == byteBuffer.Length)
                {
                    break;
                }
                //将IC_RAM数据转换到
                byteBuffer[i] = tempBuffer[i];
            }
            return byteBuffer;
        }
    }
}
