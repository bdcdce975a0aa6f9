/*
 * Turns a ReceiverCard's configuration into byte buffers: a light-point topology table, a 512-byte
 * parameter block, packed chip register values, per-chip RAM tables, a group-order map for
 * irregular cabinets and RGB brightness words. The class declares no fields. Its methods read the
 * ReceiverCard passed in, and Scanboard02Data also writes back into it (payload and IR flags,
 * group counts, MaxGamma, IsHighValid) before encoding those same fields. Chip-specific values
 * come from NormalSingleton<ChipManager>.Instance.CallToJs, whose result is parsed as JSON or
 * handed to Helper.GetBytesFromString. Scanboard02Data fills its buffer field by field, then
 * passes it through SetChipType, Helper.ToArray and TBS6330DataToArray in that order, so a later
 * step's writes replace earlier ones; multi-byte values go low byte first.
 */
using System;
using System.Collections.Generic;

using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ModuleFlash;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation;
using System.Linq;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Commom.Helper;

namespace ScanBoardAccessor
{
    public class ReceiverCardOperate : AbstractService<ReceiverCardOperate>
    {
        /// <summary>
        /// Builds a light-point topology buffer from scan.ConstData.ModuleFlashInfo: a 3-byte
        /// header (TopOInfoValidH, FlashRows, FlashCols) followed by one 13-byte record per point.
        /// With no flash info or no points it returns 16 zero bytes. When the validity pair is not
        /// low 0x02 and high 0x05, it returns a 16-byte buffer with only the header filled. Any
        /// exception while filling gives null, so callers must handle three shapes: 16 bytes, 3 +
        /// 13·n bytes, or null.
        /// </summary>
        public byte[] GetLightPlankFlashDataFourth(ReceiverCard scanboard)
        {
            // Default size used for both the empty case and the invalid-marker case; its bytes
            // stay zero unless the header is written below.
            byte[] needws = new byte[16];
            ModuleFlashInfo flashInfo = scanboard.ConstData.ModuleFlashInfo;
            if (flashInfo == null || flashInfo.FlashMessages == null || flashInfo.FlashMessages.Length == 0)
            {
                return needws;
            }
            else
            {
                int flashPointCount = flashInfo.FlashMessages.Length;
                // Only the marker pair 0x02 (low) and 0x05 (high) switches to the full-size
                // layout; otherwise the 16-byte buffer is kept and the record loop below is
                // skipped. Worked: 4 points give 4*13+3 = 55 bytes.
                if(flashInfo.TopOInfoValidL == 0x02 && flashInfo.TopOInfoValidH == 0x05 && flashInfo.FlashMessages != null)//Refactor20170719 拓扑改变
                {
                    needws = new byte[flashPointCount * 13 + 3];//光点数*13个byte + 3个byte头信息
                }
                // The header is written in both layouts, so even the 16-byte fallback carries the
                // high marker and the row and column counts.
                needws[0] = flashInfo.TopOInfoValidH;
                needws[1] = flashInfo.FlashRows;
                needws[2] = flashInfo.FlashCols;
                //每个光点的拓扑定义统一用固定的13位
                int index = 0;
                // Offsets come from a running counter, so record n starts at byte 3 + 13*n.
                try
                {
                    if (flashInfo.TopOInfoValidL == 0x02 && flashInfo.TopOInfoValidH == 0x05 && flashInfo.FlashMessages != null)
                    {
                        // Records are emitted in order of FlashX, then FlashY, not in array order,
                        // so two points with equal X are ordered by Y. The sort works on a new
                        // list, leaving FlashMessages itself unchanged.
                        List<FlashMessageInfo> flash = flashInfo.FlashMessages.ToList().OrderBy(r => r.FlashX).ThenBy(r => r.FlashY).ToList();
                        foreach (var item in flash)
                        {
                            // A present point is flagged 0x05 and an absent one 0x00; the other
                            // twelve bytes of the record are written either way.
                            needws[3 + 13 * index] = item.FlashExist ? (byte)0x05 : (byte)0x00;
                            needws[3 + 13 * index + 1] = item.BusIndex;
                            needws[3 + 13 * index + 2] = item.TotalFlashInBus;
                            needws[3 + 13 * index + 3] = item.NumOnThisBus;
                            // X, Y, Width and Height each take two bytes, low byte first. Worked:
                            // FlashX = 300 (0x012C) gives 0x2C then 0x01; bits above 16 are
                            // dropped.
                            needws[3 + 13 * index + 4] = (byte)(item.FlashX);
                            needws[3 + 13 * index + 5] = (byte)(item.FlashX >> 8 & 0xFF);
                            needws[3 + 13 * index + 6] = (byte)(item.FlashY);
                            needws[3 + 13 * index + 7] = (byte)(item.FlashY >> 8 & 0xFF);
                            needws[3 + 13 * index + 8] = (byte)item.Width;
                            needws[3 + 13 * index + 9] = (byte)(item.Width >> 8 & 0xFF);
                            needws[3 + 13 * index + 10] = (byte)item.Height;
                            needws[3 + 13 * index + 11] = (byte)(item.Height >> 8 & 0xFF);
                            // Last byte of the record at offset 12; the next record begins
                            // directly after it.
                            needws[3 + 13 * index + 12] = item.GroupNum;
                            index++;
                        }
                    }
                    return needws;
                }
                catch
                {
                    // Any exception from the loop is reported as null instead of a partly filled
                    // buffer.
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取Sacnboard02
        /// </summary>
        /// <param name="scan"></param>
        /// <returns></returns>
        public byte[] Scanboard02Data(ReceiverCard scan, bool isSmartMode = false)
        {
            // Before encoding, the card object is changed in place. Normal mode marks the cabinet
            // as large-payload and IR-regular and copies the cabinet's LogicalDataGroupCount into
            // both group counts of VarData. Smart mode clears both flags and leaves the counts as
            // they were. These fields are read back later for bytes 27, 33, 34 and 251, so the
            // mode also decides those bytes.
            if (!isSmartMode)
            {
                scan.ConstData.CabinetConstructionInfo.IsLargePayLoad = true;
                scan.Scanboard02Info.IsIrRegular = true;
                // The ushort cast keeps only the low 16 bits; bytes 27 and 34 later keep only the
                // low 8.
                scan.VarData.PhysicalDataGroupCount = (ushort)scan.ConstData.CabinetConstructionInfo.LogicalDataGroupCount;
                scan.VarData.LogicalDataGroupCount = (ushort)scan.ConstData.CabinetConstructionInfo.LogicalDataGroupCount;
            }
            else//Refactor20170719
            {
                scan.ConstData.CabinetConstructionInfo.IsLargePayLoad = false;
                scan.Scanboard02Info.IsIrRegular = false;
            }
            // Fixed 512-byte block; any byte not assigned below stays 0, and the helpers called at
            // the end write into this same array.
            byte[] needwr = new byte[512];
            #region display param 0~9
            //0
            if (scan.VarData.DisplayParam.Gamma.IsCustomGamma)
            {
                // 0xFE stands in for the encoded gamma value when a custom gamma table is used.
                needwr[0] = 0xFE;
            }
            else
            {
                //小数部分是否大于等于0.05来确定0x40位
                float temp = scan.VarData.DisplayParam.Gamma.RGammaInfo.Value;
                // Gamma is sent in tenths, and bit 0x40 is set when a remainder of at least half a
                // tenth is left over. Worked: 2.25 gives 22.5, so 22 = 0x16, and the 0.5 remainder
                // sets 0x40, giving 0x56.
                needwr[0] = (byte)(temp * 10);
                // The cast truncates toward zero, so the difference is the leftover part of a
                // tenth, between 0 and 1. Worked: a gamma of 2.0 gives 20 = 0x14 with nothing left
                // over, so the byte stays 0x14.
                if ((temp * 10 - (byte)(temp * 10)) >= 0.5)
                {
                    needwr[0] = (byte)(needwr[0] | 0x40);
                }
            }
            //1
            needwr[1] = (byte)((uint)((scan.VarData.DisplayParam.BrightPercent * 4095) / 100) >> 4 & 0xFF);
            //2 RedBritness[5:12]  light_lv_R [7:0] 
            needwr[2] = (byte)((uint)((scan.VarData.DisplayParam.RGBBrightness.RBrightpercent * 4095 / 100) >> 4) & 0xFF);
            //3 GreenBritess[5:12]
            needwr[3] = (byte)((uint)(scan.VarData.DisplayParam.RGBBrightness.GBrightpercent*4095 / 100 ) >> 4 & 0xFF);
            //4 BlueBritness[5:12]
            needwr[4] = (byte)((uint)(scan.VarData.DisplayParam.RGBBrightness.BBrightpercent* 4095 / 100 ) >> 4 & 0xFF);
            //5 light_lvr[4:11]
            needwr[5] = (byte)((uint)(scan.VarData.DisplayParam.RGBBrightness.RBrightpercent * 4095 /100 ) >> 4 & 0xFF);
            //6 
            //兼容TBS6330
            byte[] second = new byte[] { 0x3, 0x3, 0x3, 0x0 };
            // Packs four 2-bit fields, first entry in the lowest bits: 3 | 3<<2 | 3<<4 | 0<<6 =
            // 0x3F, the same for every card.
            needwr[6] = (byte)((second[0]) | (second[1] << 2) | (second[2] << 4) | (second[3] << 6));
            //7
            needwr[7] = (byte)scan.Scanboard02Info.ScreenDriveType;//0x01
            //8
            needwr[8] = (byte)scan.ConstData.CapabilityParam.DclkHighRatio;

            //9~18
            needwr[9] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataDirectionType;//0x02
            // Bytes 9 to 16 describe only the first module, ModuleInfos[0], which must exist or
            // this throws. Byte 12 is replaced later by SetChipType.
            needwr[10] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].PixelCols;      //0xA6
            needwr[11] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].PixelRows;      //0x38
            needwr[12] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType; //0x01
            needwr[13] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;       //0x07
            needwr[14] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].OePolarity;     //0x01
            needwr[15] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DecodeChipType; //0x01
            needwr[16] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupCount; //0x06

            // DataGroupSequence is read in pairs, and each pair is packed into one byte from byte
            // 17 up: the even entry in the low nibble, the odd entry in the high nibble. Worked:
            // {0,1,2,3} gives 0x10 and 0x32. An odd trailing entry is dropped by the division, and
            // eight entries end at byte 20, just before ModuleCols.
            int count = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupSequence.Length / 2;
            for (int i = 0; i < count; i++)
            {
                needwr[i + 17] = (byte)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupSequence[i * 2] +
                    (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DataGroupSequence[i * 2 + 1] << 4)); //0x10
            }
            //0x08 0x18 0x02
            needwr[21] = scan.VarData.ModuleCols;
            // Byte 21 holds the module column count and byte 22 the module row count.
            needwr[22] = scan.VarData.ModuleRows;
            //0x0710
            needwr[23] = (byte)(scan.VarData.Width & 0xFF);
            // Width and height are 16-bit, low byte first: 0x0710 is written as 0x10, 0x07.
            needwr[24] = (byte)((scan.VarData.Width >> 8) & 0xFF);
            needwr[25] = (byte)(scan.VarData.Height & 0xFF);
            needwr[26] = (byte)((scan.VarData.Height >> 8) & 0xFF);
            // In normal mode this is the value set at the start of the method; in smart mode it is
            // whatever VarData already held.
            needwr[27] = (byte)scan.VarData.PhysicalDataGroupCount;//0x06
            needwr[28] = (byte)scan.VarData.ModCascadeType;//0x06
            // 16-bit total point count of module 0, low byte first.
            needwr[29] = (byte)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].TotalPointInTable & 0xFF);
            needwr[30] = (byte)((scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].TotalPointInTable >> 8) & 0xFF);
            //0x0B20(NationStar)
            needwr[31] = (byte)(scan.ConstData.CapabilityParam.PointCountPerDriver & 0xFF);
            needwr[32] = (byte)((scan.ConstData.CapabilityParam.PointCountPerDriver >> 8) & 0xFF);
            // Mirrors the IR flag set at the start: 1 in normal mode, 0 in smart mode.
            needwr[33] = (byte)(scan.Scanboard02Info.IsIrRegular ? 1 : 0);//新增IR规则摆框标识
            needwr[34] = (byte)(scan.VarData.LogicalDataGroupCount);//摆框组数标识，实际上是模组屏数

            const string strChipFuncKey = "ChipFunction";
            // Chip properties come back from the chip manager as JSON text, selected by module 0's
            // driver chip type. There is no fallback. If the result is not a JSON object, lacks
            // ChipFunction, or holds a value that does not parse as 0–255, the exception leaves
            // this method and no buffer is returned.
            JObject baseProp = JsonConvert.DeserializeObject(NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType), "getBaseProp").ToString()) as JObject;//使用新的读取方式
            needwr[35] = byte.Parse(baseProp[strChipFuncKey].ToString());

            needwr[36] = (byte)scan.ConstData.CapabilityParam.AddrExtendData;
            needwr[37] = (byte)scan.ConstData.CapabilityParam.GrayDepth;
            needwr[38] = (byte)scan.ConstData.CapabilityParam.GrayModeType;

            needwr[39] = (byte)(scan.ConstData.CapabilityParam.RefNumPerVs & 0xFF);
            // RefNumPerVs is split unevenly. The low 8 bits go to byte 39, and the bits above are
            // shifted left one place, so bit 0 of byte 40 is always 0. Worked: 0x0320 gives 0x20
            // and 0x06.
            needwr[40] = (byte)((scan.ConstData.CapabilityParam.RefNumPerVs >> 8) << 1 & 0xFE);//0x0020

            needwr[41] = (byte)scan.Scanboard02Info.LineBias;//0x00

            needwr[42] = (byte)(scan.ConstData.CapabilityParam.BlankUintNumPerScan & 0xFF);
            needwr[43] = (byte)((scan.ConstData.CapabilityParam.BlankUintNumPerScan >> 8) & 0xFF);
            //0x0220 0x23
            needwr[44] = (byte)(scan.ConstData.CapabilityParam.RowChangePoint & 0xFF);
            needwr[45] = (byte)((scan.ConstData.CapabilityParam.RowChangePoint >> 8) & 0xFF);
            needwr[46] = (byte)(scan.Scanboard02Info.ABCDRollOver ? 1 : 0);//0x00
            needwr[47] = (byte)(scan.ConstData.CapabilityParam.GclkCountPerScan & 0xFF);
            needwr[48] = (byte)((scan.ConstData.CapabilityParam.GclkCountPerScan >> 8) & 0xFF);//0x0026

            needwr[49] = (byte)scan.ConstData.CapabilityParam.LightTimeRation; //25
            needwr[50] = (byte)(scan.ConstData.CapabilityParam.ShiftUnitCount & 0xFF);
            needwr[51] = (byte)((scan.ConstData.CapabilityParam.ShiftUnitCount >> 8) & 0xFF);
            needwr[52] = (byte)(scan.ConstData.CapabilityParam.TotalUnitCount & 0xFF);
            needwr[53] = (byte)((scan.ConstData.CapabilityParam.TotalUnitCount >> 8) & 0xFF);
            needwr[54] = (byte)(scan.ConstData.CapabilityParam.LightTime & 0xFF);
            needwr[55] = (byte)((scan.ConstData.CapabilityParam.LightTime >> 8) & 0xFF);//0x002E

            needwr[56] = (byte)scan.ConstData.CapabilityParam.DclkUnitCycle;
            needwr[57] = (byte)scan.ConstData.CapabilityParam.DclkPhase;
            needwr[58] = (byte)scan.ConstData.CapabilityParam.DclkHigh;
            needwr[59] = (byte)scan.ConstData.CapabilityParam.GclkUnitCycle;
            needwr[60] = (byte)scan.ConstData.CapabilityParam.GclkPhase;
            needwr[61] = (byte)scan.ConstData.CapabilityParam.GclkHigh;

            // Byte 62 holds the subfield count, and the parts follow from byte 63.
            needwr[62] = (byte)scan.ConstData.CapabilityParam.SubFields;
            // Copies each subfield part from byte 63 upward. Byte 79 is written after the loop, so
            // at most 16 parts survive in the buffer.
            for (int i = 0; i < scan.ConstData.CapabilityParam.SubFieldPart.Length; i++)
            {
                needwr[63 + i] = scan.ConstData.CapabilityParam.SubFieldPart[i]; //[63]~[79]
            }

            // TotalGclkUintCountPerScan is treated as 16-bit here, low byte in 79 and high byte in
            // 80.
            needwr[79] = (byte)scan.ConstData.CapabilityParam.TotalGclkUintCountPerScan;
            needwr[80] = (byte)((scan.ConstData.CapabilityParam.TotalGclkUintCountPerScan >> 8) & 0xFF);
            //0x28 CapabilityFlag
            byte tmp;
            // Byte 81 gathers correction flags. Bit 0 starts set when any of the five correction
            // switches is on, and clear when all are off. The next three statements then pass
            // positions 1, 3 and 4 to ByteOperation.SetBitsValue.
            if(!scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.ChromaCorrectEn && !scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.BrightnessEn &&
                !scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.GrayCorrectEn && !scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.LowGrayCorrectEn&&
                !scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.EdgeCorrectionSwitch)
            {
                tmp = 0x00;//修正都不开，则不使能修正逻辑
            }
            else
            {
                tmp = 0x01;
            }
            tmp = scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.ChromaCorrectEn ?
                    ByteOperation.SetBitsValue(tmp, 1, 1, 0x01) : ByteOperation.SetBitsValue(tmp, 1, 1, 0x00);
            // The edge-correction value has the opposite sense to the other two: switch on passes
            // 0, switch off passes 1.
            tmp = scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.EdgeCorrectionSwitch ?
                   ByteOperation.SetBitsValue(tmp, 3, 3, 0x00) : ByteOperation.SetBitsValue(tmp, 3, 3, 0x01);
            tmp = scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.GrayCorrectEn ?
                     ByteOperation.SetBitsValue(tmp, 4, 4, 0x01) : ByteOperation.SetBitsValue(tmp, 4, 4, 0x00);
            needwr[81] = tmp;

            // Byte 83 is written only when the property sets exist; otherwise it stays 0.
            if (scan != null && scan.ConstData != null && scan.ConstData.CabinetConstructionInfo != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null)
            {
                // Combines two status values through their GetHashCode results: the first in the
                // low bits and the second shifted left two places, added rather than ORed.
                needwr[83] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.PictureStatus.GetHashCode() +
                    (scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.NoDviPictureStatus.GetHashCode() << 2));
            }
            #endregion
            #region Display Param 10~19

            //与扫描数[0,1,2],[16]扫描类型
            //printout566,S0-15,S1-13,S2-11,S3-7
            //其实都是软件配置的 额外处理到了单板属性管理中
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos != null && scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length > 0)
            {
                // Bytes 84 to 91 hold a nibble-packed sequence whose size is half of
                // ScanABCDCode's length. The values come from the constants or the counter below,
                // not from the entries of ScanABCDCode.
                byte[] bTemp = new byte[scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanABCDCode.Length / 2];
                byte[] rowSignalSeq = new byte[] { 14, 13, 11, 7 };
                // len is the number of bytes filled in the ICD2012A case: the smaller of the
                // buffer size and ScanType, halved and rounded up. Worked: ScanType 7 with an
                // 8-byte buffer gives 7, then 3 + 1 = 4.
                int len = Math.Min(bTemp.Length, (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType);
                len = len / 2 + ((len % 2) == 0 ? 0 : 1);

                if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DecodeChipType == ModuleDecodeType.ICD2012A)
                {
                    for (int j = 0; j < len; j++)
                    {
                        // Even j packs entries 0 and 1 of rowSignalSeq, and odd j packs entries 2
                        // and 3. The bytes therefore alternate 0xDE (14 | 13<<4) and 0x7B (11 |
                        // 7<<4).
                        bTemp[j] = (byte)((rowSignalSeq[j % 2 * 2+0] & 0x0F) + ((rowSignalSeq[j % 2 * 2+1] & 0x0F) << 4));
                    }
                }
                else
                {
                    // Other decoders get an ascending count, two values per byte (0x10, 0x32, 0x54
                    // and so on), stopping once the next pair would reach ScanType. Worked:
                    // ScanType 4 writes 0x10 and 0x32, then breaks, leaving the rest of bTemp at
                    // 0.
                    int value = 0;
                    for (int j = 0; j < bTemp.Length; j++)
                    {
                        bTemp[j] = (byte)(((byte)value & 0x0F) + (((byte)(value + 1) & 0x0F) << 4));
                        if (value + 2 >= scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType)
                        {
                            break;
                        }
                        value += 2;
                    }
                }

                // Caps the copy at 8 bytes, so it ends at byte 91 and never reaches byte 92, the
                // RGB mapping.
                if (bTemp.Length > 8) //最多8个byte，从第84个byte开始
                {
                    Array.Copy(bTemp, 0, needwr, 84, 8);
                }
                else
                {
                    Array.Copy(bTemp, 0, needwr, 84, bTemp.Length);
                }
            }

            if (scan.ConstData.CabinetConstructionInfo != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length > 0 &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].RgbCode != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].RgbCode.Length == 4)
            {
                //RGB 映射，2^4
                //printout 566,S0-0,S1-1,S2-2,S3-3
                byte[] rgbMapping = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].RgbCode;
                // Four 2-bit channel codes, first in the lowest bits. Worked: {0,1,2,3} gives 0 |
                // 1<<2 | 2<<4 | 3<<6 = 0xE4, the same constant that is forced into byte 92 or 223
                // further down. The code needs exactly four entries; otherwise byte 92 stays 0
                // here.
                needwr[92] = (byte)(rgbMapping[0] | (rgbMapping[1] << 2) | (rgbMapping[2] << 4) | (rgbMapping[3] << 6));
            }

            //Gamma
            if (scan.ConstData.CapabilityParam.MaxGamma > 0xFFFF)//Refactor20170516
            {
                // Clamps MaxGamma on the card object itself, so the caller sees the capped value
                // afterwards, and bytes 93–94 always hold the full value.
                scan.ConstData.CapabilityParam.MaxGamma = 0xFFFF;
            }
            needwr[93] = (byte)(scan.ConstData.CapabilityParam.MaxGamma & 0xFF);
            needwr[94] = (byte)((scan.ConstData.CapabilityParam.MaxGamma >> 8) & 0xFF);

            needwr[98] = (byte)(scan.Scanboard02Info.ISSymmetricalOutputMode ? 0x01 : 0x00);

            needwr[100] = (byte)scan.ConstData.CapabilityParam.LowAshCompensationOne;
            needwr[101] = (byte)scan.ConstData.CapabilityParam.LowAshCompensationTwo;
            // Byte 102 is 0xA0 when low-gray compensation is on and 0 when it is off; bytes 100
            // and 101 are written in both cases.
            if (scan.ConstData.CapabilityParam.IsOpenLowAshCompensation)
            {
                needwr[102] = 0xA0;
            }
            else
            {
                needwr[102] = 0x00;
            }

            if (scan.Scanboard02Info.BadPointData != null)
            {
                // BadPointData is copied only when it has at least eight entries, and only the
                // first eight go to bytes 106–113. When ThirdConfigRegister is also present, its
                // block below overwrites byte 113.
                if (scan.Scanboard02Info.BadPointData.Length >= 8)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        needwr[106 + i] = scan.Scanboard02Info.BadPointData[i];
                    }
                }
            }
            // Three 16-bit register values, low byte first, go to bytes 113–118, and bytes 119 and
            // 120 are cleared. At least three entries are needed, and extra entries are ignored.
            if (scan.Scanboard02Info.ThirdConfigRegister != null)
            {
                if (scan.Scanboard02Info.ThirdConfigRegister.Length >= 3)
                {
                    needwr[113] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[0]);
                    needwr[114] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[0] >> 8);
                    needwr[115] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[1]);
                    needwr[116] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[1] >> 8);
                    needwr[117] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[2]);
                    needwr[118] = (byte)(scan.Scanboard02Info.ThirdConfigRegister[2] >> 8);
                    needwr[119] = 0;// 0x00;
                    needwr[120] = 0;// 0x00;
                }
            }
            // Byte 121 is 0x05 when brightness slow rise is on, and 0 when it is off or the
            // property sets are missing.
            needwr[121] = (byte)((scan.ConstData.CabinetConstructionInfo.PropertySet != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.BrightnessSlowRiseSwitch == true) ? 0x05 : 0x00);
            // EMCIndex 1, 2 and 3 map to 0x05, 0x15 and 0x25; any other index, or a missing
            // property set, gives 0.
            if (scan.ConstData.CabinetConstructionInfo.PropertySet == null || scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet == null)
                needwr[122] = 0x00;
            else if (scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.EMCIndex == 1)
                needwr[122] = 0x05;
            else if (scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.EMCIndex == 2)
                needwr[122] = 0x15;
            else if (scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.EMCIndex == 3)
                needwr[122] = 0x25;
            else
                needwr[122] = 0x00;

            // StartPositionOfDataGroup is copied from byte 131 with no length limit. Entries past
            // the tenth reach byte 141 and are replaced by the FirstConfigRegister block below
            // when that block is written.
            for (int i = 0; i < scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].StartPositionOfDataGroup.Length; i++)
            {
                needwr[131 + i] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].StartPositionOfDataGroup[i];
            }

            // At least three entries are needed, and a fourth fills bytes 147–148; with fewer than
            // three, bytes 141–148 stay 0.
            if (scan.Scanboard02Info.FirstConfigRegister != null && scan.Scanboard02Info.FirstConfigRegister.Length > 2)
            {
                needwr[141] = (byte)(scan.Scanboard02Info.FirstConfigRegister[0]);
                needwr[142] = (byte)(scan.Scanboard02Info.FirstConfigRegister[0] >> 8);
                needwr[143] = (byte)(scan.Scanboard02Info.FirstConfigRegister[1]);
                needwr[144] = (byte)(scan.Scanboard02Info.FirstConfigRegister[1] >> 8);
                needwr[145] = (byte)(scan.Scanboard02Info.FirstConfigRegister[2]);
                needwr[146] = (byte)(scan.Scanboard02Info.FirstConfigRegister[2] >> 8);

                if (scan.Scanboard02Info.FirstConfigRegister.Length > 3)
                {
                    needwr[147] = (byte)(scan.Scanboard02Info.FirstConfigRegister[3]);
                    needwr[148] = (byte)(scan.Scanboard02Info.FirstConfigRegister[3] >> 8);
                }
                // For these two chips, the three register words become 0x00AA each, whatever the
                // array held, and the fourth word is kept. This test uses the cabinet's
                // ModuleDriverChipType, not module 0's DriverChipType used elsewhere in this
                // method.
                if ((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == ModuleChipType.Chip_ICND2055 ||
                    (ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == ModuleChipType.Chip_ICN2065)
                {
                    needwr[141] = 0xAA;
                    needwr[142] = 0x00;
                    needwr[143] = 0xAA;
                    needwr[144] = 0x00;
                    needwr[145] = 0xAA;
                    needwr[146] = 0x00;
                }
            }
            #endregion
            #region Display Param 20~29
            // Byte 149 is built up from 0. Afterglow switch off adds 0x20 and afterglow polarity
            // off adds 0x05, so both off gives 0x25.
            needwr[149] = 0;

            // Bytes 149 and 153 depend on the function flag set; when it is null, both stay 0.
            if (scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null)
            {
                if (!scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.CaAfterglowSwitch)
                {
                    needwr[149] = 0x20;
                }
                if (!scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.CaAfterglowPolarity)
                {
                    needwr[149] = (byte)(needwr[149] + 0x05);
                }


                needwr[153] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.IndicatorLightSwitch ? 0x01 : 0);
            }
            needwr[155] = scan.Scanboard02Info.RotationDegree;
            // With the threshold enabled, the R, G and B thresholds go to bytes 157–162 as 16-bit
            // values. Four coefficients go to bytes 165–172 as fixed-point values scaled by 2048,
            // so 1.0 becomes 0x0800 and 0.5 becomes 0x0400.
            if (scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.Enable)
            {
                needwr[157] = (byte)scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.R;
                needwr[158] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.R >> 8);
                needwr[159] = (byte)scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.G;
                needwr[160] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.G >> 8);
                needwr[161] = (byte)scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.B;
                needwr[162] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.B >> 8);
                needwr[165] = (byte)((scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.RCoef) * 2048);
                needwr[166] = (byte)(((ushort)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.RCoef * 2048)) >> 8);
                needwr[167] = (byte)((scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.GCoef) * 2048);
                needwr[168] = (byte)(((ushort)((scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.GCoef) * 2048)) >> 8);
                needwr[169] = (byte)((scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.BCoef) * 2048);
                needwr[170] = (byte)(((ushort)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.BCoef * 2048)) >> 8);
                needwr[171] = (byte)((scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.VCoef) * 2048);
                needwr[172] = (byte)(((ushort)(scan.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.VCoef * 2048)) >> 8);
            }
            else
            {
                // A disabled threshold writes 0x0800, which is 1.0 in the same scale, for the R, G
                // and B coefficients; the threshold bytes stay 0.
                needwr[165] = 0X00;
                needwr[166] = 0x08;
                needwr[167] = 0X00;
                needwr[168] = 0x08;
                needwr[169] = 0X00;
                needwr[170] = 0x08;
            }
            // 16-bit CtrlEndPoint in bytes 173–174, low byte first.
            needwr[173] = (byte)(scan.ConstData.CapabilityParam.CtrlEndPoint & 0xFF);
            needwr[174] = (byte)((scan.ConstData.CapabilityParam.CtrlEndPoint >> 8) & 0xFF);

            #endregion
            #region Display param 30~39
            needwr[183] = (byte)(scan.Scanboard02Info.GroupExchangeEn ? 0x01 : 0);
            needwr[181] = scan.ConstData.CapabilityParam.AddrExtend;

            needwr[220] = (byte)scan.ConstData.CapabilityParam.Mbi515xDhT;

            // Bytes 221–223 describe serial RGB modules. They are filled only when SerialRGBCode
            // has exactly four entries, and byte 223 is packed the same way as byte 92.
            if (scan.ConstData.CabinetConstructionInfo != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length > 0 &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode.Length == 4)
            {
                needwr[221] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialColorNum;
                needwr[222] = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialDotsNumPerColor;
                byte[] serialRgbMapping = scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialRGBCode;
                needwr[223] = (byte)(serialRgbMapping[0] | (serialRgbMapping[1] << 2) | (serialRgbMapping[2] << 4) | (serialRgbMapping[3] << 6));
            }
            // Only one of the two channel-mapping bytes keeps its configured value: SerialRGB
            // modules get 0xE4 forced into byte 92, and all others get it in byte 223. This must
            // come after both packings above, or the fixed value would be overwritten.
            if (scan.ConstData.CabinetConstructionInfo != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos != null &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos.Length > 0 &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.SerialRGB)
            {
                needwr[92] = 0xE4;
            }
            else
            {
                needwr[223] = 0xE4;
            }
            // For SerialRGB modules, bytes 232–233 hold the shift units per color. Worked:
            // ShiftUnitCount 192 with 3 colors gives 64, written as 0x40, 0x00. The > 0 test keeps
            // a color count of 0 out of the division.
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.SerialRGB &&
                scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialColorNum > 0)
            {
                uint shiftUnitPerColor = scan.ConstData.CapabilityParam.ShiftUnitCount / scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialColorNum;
                needwr[232] = (byte)(shiftUnitPerColor & 0xFF);
                needwr[233] = (byte)((shiftUnitPerColor >> 8) & 0xFF);
            }
            else
            {
                // Otherwise the color count itself is written, as a 16-bit value.
                needwr[232] = (byte)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialColorNum & 0xFF);
                needwr[233] = (byte)((scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].SerialColorNum >> 8) & 0xFF);
            }

            // Same layout as the first register block: three words in bytes 234–239 and an
            // optional fourth in 240–241, which are 0 when it is absent. At least three entries
            // are needed.
            if (scan.Scanboard02Info.SecondConfigRegister != null && scan.Scanboard02Info.SecondConfigRegister.Length >= 3)
            {
                needwr[234] = (byte)(scan.Scanboard02Info.SecondConfigRegister[0]);
                needwr[235] = (byte)(scan.Scanboard02Info.SecondConfigRegister[0] >> 8);
                needwr[236] = (byte)(scan.Scanboard02Info.SecondConfigRegister[1]);
                needwr[237] = (byte)(scan.Scanboard02Info.SecondConfigRegister[1] >> 8);
                needwr[238] = (byte)(scan.Scanboard02Info.SecondConfigRegister[2]);
                needwr[239] = (byte)(scan.Scanboard02Info.SecondConfigRegister[2] >> 8);
                needwr[240] = 0;
                needwr[241] = 0;
                if (scan.Scanboard02Info.SecondConfigRegister.Length >= 4)
                {
                    needwr[240] = (byte)(scan.Scanboard02Info.SecondConfigRegister[3]);
                    needwr[241] = (byte)(scan.Scanboard02Info.SecondConfigRegister[3] >> 8);
                }
                // For the two chips, the three words become 0x01AA each, regardless of the array.
                if ((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == ModuleChipType.Chip_ICND2055 ||
                    (ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == ModuleChipType.Chip_ICN2065)
                {
                    needwr[234] = 0xAA;
                    needwr[235] = 0x01;
                    needwr[236] = 0xAA;
                    needwr[237] = 0x01;
                    needwr[238] = 0xAA;
                    needwr[239] = 0x01;
                }
            }
            needwr[242] = scan.Scanboard02Info.ScanSequenceAdjustEn;
            // Fourth register block: three words in bytes 245–250; nothing is written when there
            // are fewer than three.
            if (scan.Scanboard02Info.ForthConfigRegister != null && scan.Scanboard02Info.ForthConfigRegister.Length >= 3)
            {
                needwr[245] = (byte)(scan.Scanboard02Info.ForthConfigRegister[0]);
                needwr[246] = (byte)(scan.Scanboard02Info.ForthConfigRegister[0] >> 8);
                needwr[247] = (byte)(scan.Scanboard02Info.ForthConfigRegister[1]);
                needwr[248] = (byte)(scan.Scanboard02Info.ForthConfigRegister[1] >> 8);
                needwr[249] = (byte)(scan.Scanboard02Info.ForthConfigRegister[2]);
                needwr[250] = (byte)(scan.Scanboard02Info.ForthConfigRegister[2] >> 8);
            }
            // Follows the flag set at the start: 0x10 in normal mode, 0 in smart mode.
            needwr[251] = (byte)(scan.ConstData.CabinetConstructionInfo.IsLargePayLoad ? 0x10 : 0x00);

            if (scan != null && scan.ConstData != null && scan.ConstData.CabinetConstructionInfo != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet != null &&
                scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null)
            {
                // Byte 254 takes StartFan cast to byte, and byte 255 takes the result of
                // FloatHelper.DecimalToByte on the same value.
                needwr[254] = (byte)scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StartFan;
                needwr[255] = FloatHelper.DecimalToByte(scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StartFan);
            }

            #endregion
            #region Scanboard02 40~49
            needwr[252] = (byte)(scan.Scanboard02Info.IsStarSwipPoint ? 0x05 : 0x00);
            needwr[256] = 0x00;
            needwr[257] = 0x00;
            needwr[258] = 0x00;
            needwr[260] = 0x00;
            needwr[262] = 0x00;

            //开环电源参数
            needwr[304] = 0x00;
            //超宽屏参数
            needwr[314] = (byte)(scan.ConstData.CapabilityParam.AutoTotalUnitCount & 0xFF);
            // Wide-screen auto values, 16-bit and low byte first, in bytes 314–317.
            needwr[315] = (byte)((scan.ConstData.CapabilityParam.AutoTotalUnitCount >> 8) & 0xFF);
            needwr[316] = (byte)(scan.ConstData.CapabilityParam.AutoTotalGclkUnitNumPerScan & 0xFF);
            needwr[317] = (byte)((scan.ConstData.CapabilityParam.AutoTotalGclkUnitNumPerScan >> 8) & 0xFF);

            needwr[318] = (byte)(scan.ConstData.CapabilityParam.AutoRefNumPerVs & 0xFF);
            // Same split as bytes 39–40, so bit 0 of byte 319 is always 0.
            needwr[319] = (byte)((scan.ConstData.CapabilityParam.AutoRefNumPerVs >> 8 << 1) & 0xFE);

            needwr[320] = scan.ConstData.CapabilityParam.AutoGclkUnitCycle;

            needwr[321] = (byte)(scan.Scanboard02Info.TranEnCntValid ? 0x55 : 0x00);//0x00:不改变原有设定 0x55:TranEnCntValid配置
            needwr[322] = (byte)scan.ConstData.CapabilityParam.M1TranCount;//0x00 //隔行显示对M1和M2的切换时间进行配置
            needwr[323] = (byte)scan.ConstData.CapabilityParam.M2TranCount; //0x00
            needwr[324] = (byte)((uint)scan.ConstData.CapabilityParam.AutoLightTimePerSubFieldNew & 0xFF);//0x333
            needwr[325] = (byte)(((uint)scan.ConstData.CapabilityParam.AutoLightTimePerSubFieldNew >> 8) & 0xFF);//0x333

            needwr[470] = (byte)scan.ConstData.CabinetConstructionInfo.RealDataGroupCount;//0x03

            //增加20，22，24寄存器下发
            if (scan.Scanboard02Info.FifthConfigRegister != null)
            {
                // This block has no length check: a non-null array needs at least three entries,
                // or the indexing throws. Bytes 344–349 hold the three words, low byte first.
                needwr[344] = (byte)(scan.Scanboard02Info.FifthConfigRegister[0]);
                needwr[345] = (byte)(scan.Scanboard02Info.FifthConfigRegister[0] >> 8);
                needwr[346] = (byte)(scan.Scanboard02Info.FifthConfigRegister[1]);
                needwr[347] = (byte)(scan.Scanboard02Info.FifthConfigRegister[1] >> 8);
                needwr[348] = (byte)(scan.Scanboard02Info.FifthConfigRegister[2]);
                needwr[349] = (byte)(scan.Scanboard02Info.FifthConfigRegister[2] >> 8);
            }
            //增加26，28，30寄存器下发
            if (scan.Scanboard02Info.SixthConfigRegister != null)
            {
                // Same rule for the sixth block, which fills bytes 350–355.
                needwr[350] = (byte)(scan.Scanboard02Info.SixthConfigRegister[0]);
                needwr[351] = (byte)(scan.Scanboard02Info.SixthConfigRegister[0] >> 8);
                needwr[352] = (byte)(scan.Scanboard02Info.SixthConfigRegister[1]);
                needwr[353] = (byte)(scan.Scanboard02Info.SixthConfigRegister[1] >> 8);
                needwr[354] = (byte)(scan.Scanboard02Info.SixthConfigRegister[2]);
                needwr[355] = (byte)(scan.Scanboard02Info.SixthConfigRegister[2] >> 8);
            }
            // Byte 360 is 0x5A when the MBI515x reset is enabled, and 0 otherwise.
            if (scan.ConstData.CapabilityParam.MBI515xResetEn)
            {
                needwr[360] = 0x5A;//0x5A
            }
            else
            {
                needwr[360] = 0x00;
            }

            needwr[368] = scan.ConstData.CapabilityParam.ICNumber;//ICNumber,same as REAY_EN_START setting in P5register.txt

            //30-34 byte refactor20170720
            needwr[376] = needwr[37];
            // These copies read bytes 0, 37 and 64 (gamma, gray depth and the second subfield
            // part) after they are final, so they must stay below those writes. Byte 376 is copied
            // from 37 just above.
            needwr[381] = needwr[64];
            needwr[382] = needwr[0];
            needwr[383] = needwr[0];
            needwr[384] = needwr[0];
            needwr[385] = needwr[64];
            needwr[386] = needwr[0];
            needwr[387] = needwr[0];
            needwr[388] = needwr[0];
            needwr[389] = needwr[64];
            // Bytes 392–396 are fixed constants, the same for every card.
            needwr[392] = 0x00;
            needwr[393] = 0xA0;
            needwr[394] = 0x8C;
            needwr[395] = 0x70;
            needwr[396] = 0x17;
            needwr[508] = 0x00;
            // The IO extension is gated by the global FunctionConfigHelper.ControlParam, not by
            // the card. When it is enabled, FunOne fills the low nibble and FunTwo the high
            // nibble. Worked: 2 and 3 give 0x32.
            if (FunctionConfigHelper.ControlParam.IOExtendEnable)
            {
                needwr[508] = (byte)(scan.ControlParam.IOExtendConfig.FunOne + (scan.ControlParam.IOExtendConfig.FunTwo << 4));
            }
            // Byte 458 is set to 0 here and then to FistLineGclkAdjustPara a few statements below;
            // the later assignment is the one kept.
            needwr[458] = 0x00;
            #endregion
            #region Scanboard02 50~59
            // Byte 490 here, and byte 493 just below, can be replaced by TBS6330DataToArray at the
            // end when the chip properties carry the matching keys.
            needwr[490] = scan.Scanboard02Info.RegCfgMode;//0x07
            // The same 12-bit brightness scale (percent × 4095 / 100) feeds bytes 1–5, where it is
            // shifted right 4 to keep its top 8 bits. Here it is masked with 0xF0 instead, keeping
            // bits 4–7 of the low byte. Worked: 100% gives 4095 (0xFFF), so bytes 1–5 get 0xFF and
            // bytes 483–486 get 0xF0; 50% gives 2047, which becomes 0x7F in bytes 1–5.
            needwr[483] = (byte)(scan.VarData.DisplayParam.RGBBrightness.RBrightpercent*4095 / 100 & (0xF0)); //打点式 ICND2016/17 色温处理  
            needwr[484] = (byte)(scan.VarData.DisplayParam.RGBBrightness.GBrightpercent*4095 / 100 & (0xF0)); //打点式 ICND2016/17 色温处理  
            needwr[485] = (byte)(scan.VarData.DisplayParam.RGBBrightness.BBrightpercent*4095 / 100 & (0xF0)); //打点式 ICND2016/17 色温处理
            needwr[486] = (byte)((uint)(scan.VarData.DisplayParam.BrightPercent * 4095 / 100) & (0xF0));
            // Byte 493 starts as DriverDclkMode and may be replaced by a packed value in
            // TBS6330DataToArray.
            needwr[493] = scan.Scanboard02Info.DriverDclkMode;
            needwr[402] = scan.Scanboard02Info.LEDCheckCfgNum;

            //增加首包灭频微调参数
            needwr[458] = scan.Scanboard02Info.FistLineGclkAdjustPara;

            //支持光点异常快速检测
            needwr[469] = (byte)(scan.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet?.LowLatencyEn == true ? 0x55 : 0);

            // A second chip-manager JSON for the same chip. Every key read below must be present
            // and parse, or the method throws before returning a buffer.
            JObject xBitProp = JsonConvert.DeserializeObject(NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType, "getXBitData").ToString()) as JObject;
            byte xbitWidth = byte.Parse(xBitProp["xbitWidth"].ToString());
            byte xBitMode = byte.Parse(xBitProp["xBitMode"].ToString());
            byte xBitEn = byte.Parse(xBitProp["xBitEn"].ToString());
            byte xbitTwinkleOpti = byte.Parse(xBitProp["xbitTwinkleOpti"].ToString());
            byte xBitHighValidEn = byte.Parse(xBitProp["xBitHighValidEn"].ToString());
            byte gray = byte.Parse(xBitProp["XBitGrayDepth"].ToString());
            // Any text other than "false", in any letter case, counts as true.
            bool isUseDefine = !xBitProp["IsUseDefaultGrayDepth"].ToString().ToLower().Equals("false");
            byte defineGray = byte.Parse(xBitProp["DefaultGrayDepth"].ToString());//根据芯片特性使用默认灰度深度
            //set return param refactor20170223
            byte scaleOfDot = isUseDefine ? defineGray : (byte)scan.ConstData.CapabilityParam.GrayDepth;
            // Writes the high-valid result back onto the card's capability parameters as a side
            // effect.
            scan.ConstData.CapabilityParam.IsHighValid = xBitHighValidEn > 0;
            scaleOfDot = xBitHighValidEn > 0 ? (byte)(scaleOfDot + 128) : scaleOfDot;
            needwr[473] = scaleOfDot;

            #endregion
            #region Scanboard02 60~69
            //类型区分处理，特别构造处理
            SetChipType(scan, needwr);
            // The order matters. SetChipType rewrites byte 12 and possibly bytes 503–504, then
            // Helper.ToArray receives the buffer by reference. TBS6330DataToArray runs last, so
            // its bytes 490–493 override anything set earlier.
            Helper.ToArray(scan, ref needwr);
            TBS6330DataToArray(scan, ref needwr);
            return needwr;
            #endregion
        }
        /// <summary>
        /// 设置芯片类型标识
        /// </summary>
        /// <param name="scan"></param>
        /// <param name="data"></param>
        private static void SetChipType(ReceiverCard scan, byte[] data)
        {
            // Byte 12 first held the raw chip type cast to byte, and this replaces it. MY9758 gets
            // 0xF5, a type below 255 is written as is, and 255 and above get 0xFF with an extended
            // code in bytes 503–504.
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_MY9758)
            {
                data[12] = 0xF5;
            }
            else if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType < byte.MaxValue)
            {
                data[12] = (byte)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType;
            }
            else
            {
                // Three chips have fixed extended codes; any other type writes (type − 255) as a
                // 16-bit value. Worked: type 300 gives 45, so 0x2D, 0x00, and a type of exactly
                // 255 gives 0, 0.
                data[12] = 0xFF;
                if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_ICND2016)//283
                {
                    data[503] = 0x07;
                    data[504] = 0x00;
                }
                else if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_ICND2060)
                {
                    data[503] = 0x43;
                    data[504] = 0x00;
                }
                else if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_ICND2012)
                {
                    data[503] = 0x13;
                    data[504] = 0x00;
                }
                else
                {
                    data[503] = (byte)((scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType - byte.MaxValue) & 0xFF);
                    data[504] = (byte)(((scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType - byte.MaxValue) >> 8) & 0xFF);
                }
            }
        }
        /// <summary>
        /// 获取DCLK Ram
        /// </summary>
        /// <param name="scan"></param>
        public byte[] GetDclkRam(ReceiverCard scan)
        {
            // Asks the chip manager for this chip's DCLK table and converts the returned text with
            // Helper.GetBytesFromString; a null result throws on ToString.
            object temp = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType), "getDclkRam");
            return Helper.GetBytesFromString(temp.ToString());
        }
        /// <summary>
        /// 获取Latch Ram
        /// </summary>
        /// <param name="scan"></param>
        public byte[] GetLatchRAM(ReceiverCard scan)
        {
            // Same pattern as GetDclkRam, calling the chip's getLatchRAM function; GetGclkRAM
            // below does the same with getGclkRAM.
            object temp = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType), "getLatchRAM");
            return Helper.GetBytesFromString(temp.ToString());
        }

        /// <summary>
        /// 获取Gclk Ram
        /// </summary>
        /// <param name="scan"></param>
        public byte[] GetGclkRAM(ReceiverCard scan)
        {
            object temp = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)(scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType), "getGclkRAM");
            return Helper.GetBytesFromString(temp.ToString());
        }

        /// <summary>
        /// 获取芯片寄存器值数组
        /// </summary>
        /// <param name="scan"></param>
        public byte[] GetICData(ReceiverCard scan)
        {
            // Default layout: eight bytes per register group, holding Red, Green, Blue and Red
            // again, each 16-bit and low byte first. Worked: Red 0x1234 gives 34 12 at offsets 0
            // and 6. This array is returned only when none of the chip cases below returns first.
            byte[] arr = new byte[scan.ConstData.ChipRegisterGroups.Length * 8];
            int index = 0;
            foreach (RegValueGroup item in scan.ConstData.ChipRegisterGroups)
            {
                arr[index] = (byte)(item.Red & 0xFF);
                arr[index + 1] = (byte)(item.Red >> 8 & 0xFF);
                arr[index + 2] = (byte)(item.Green & 0xFF);
                arr[index + 3] = (byte)(item.Green >> 8 & 0xFF);
                arr[index + 4] = (byte)(item.Blue & 0xFF);
                arr[index + 5] = (byte)(item.Blue >> 8 & 0xFF);
                arr[index + 6] = (byte)(item.Red & 0xFF);
                arr[index + 7] = (byte)(item.Red >> 8 & 0xFF);
                index = index + 8;
            }

            // For MYtac, the default bytes are replaced by
            // ChipRegisterOperate.ChipRegValuesToBytes, which takes a List, hence the ToList copy.
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_MYtac) //ChipRegisterOperate.ChipRegValuesToBytes方法参数类型为List
            {
                arr = ChipRegisterOperate.ChipRegValuesToBytes(scan.ConstData.ChipRegisterGroups.ToList());
            }
            // These two chips use six bytes per group with no repeated Red, covering exactly the
            // first 314 groups (1884 bytes) in a 2046-byte buffer whose tail stays 0. Fewer than
            // 314 groups throws.
            if (scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_ICND2055 || scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType == (ushort)ModuleChipType.Chip_ICN2065)
            {
                byte[] arr1 = new byte[2046];
                for (int i = 0; i < 314; i++)
                {
                    arr1[i * 6] = (byte)(scan.ConstData.ChipRegisterGroups[i].Red & 0xFF);
                    arr1[i * 6 + 1] = (byte)(((scan.ConstData.ChipRegisterGroups[i].Red) & 0xFF00) >> 8);
                    arr1[i * 6 + 2] = (byte)(scan.ConstData.ChipRegisterGroups[i].Green & 0xFF);
                    arr1[i * 6 + 3] = (byte)(((scan.ConstData.ChipRegisterGroups[i].Green) & 0xFF00) >> 8);
                    arr1[i * 6 + 4] = (byte)(scan.ConstData.ChipRegisterGroups[i].Blue & 0xFF);
                    arr1[i * 6 + 5] = (byte)(((scan.ConstData.ChipRegisterGroups[i].Blue) & 0xFF00) >> 8);
                }

                return arr1;
            }

            // This test and the next use the cabinet's ModuleDriverChipType, while the two above
            // use module 0's DriverChipType. MY9758 gets 32 bytes. Only with exactly six groups,
            // groups 2 to 5 go to offsets 0, 8, 16 and 24, six bytes each followed by two zero
            // bytes; any other count returns 32 zeros.
            if ((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == ModuleChipType.Chip_MY9758)
            {
                byte[] arr2 = new byte[32];
                if (scan.ConstData.ChipRegisterGroups.Length == 6)
                {
                    int j = 0;
                    for (int i = 2; i < scan.ConstData.ChipRegisterGroups.Length; i++)
                    {
                        RegValueGroup item1 = scan.ConstData.ChipRegisterGroups[i];
                        arr2[j] = (byte)(item1.Red & 0xFF);
                        arr2[j + 1] = (byte)(item1.Red >> 8 & 0xFF);
                        arr2[j + 2] = (byte)(item1.Green & 0xFF);
                        arr2[j + 3] = (byte)(item1.Green >> 8 & 0xFF);
                        arr2[j + 4] = (byte)(item1.Blue & 0xFF);
                        arr2[j + 5] = (byte)(item1.Blue >> 8 & 0xFF);
                        j = j + 8;
                    }
                }
                return arr2;
            }
            else if (scan.ConstData.CabinetConstructionInfo.ModuleDriverChipType == (ushort)ModuleChipType.Chip_KK9683A)
            {
                // KK9683A uses 776 bytes, that is 97 slots of eight holding Red, Green, Blue and
                // VRed. All groups but the last fill slots from 0, and the last always goes to
                // slot 96 at offset 768. Worked: with 97 groups the slots are contiguous; with
                // fewer, the slots between the last-but-one group and offset 768 stay 0.
                byte[] arrTemp = new byte[776];
                for (int i = 0; i < scan.ConstData.ChipRegisterGroups.Length - 1; i++)
                {
                    arrTemp[i * 8] = (byte)(scan.ConstData.ChipRegisterGroups[i].Red & 0xFF);
                    arrTemp[i * 8 + 1] = (byte)(scan.ConstData.ChipRegisterGroups[i].Red >> 8 & 0xFF);
                    arrTemp[i * 8 + 2] = (byte)(scan.ConstData.ChipRegisterGroups[i].Green & 0xFF);
                    arrTemp[i * 8 + 3] = (byte)(scan.ConstData.ChipRegisterGroups[i].Green >> 8 & 0xFF);
                    arrTemp[i * 8 + 4] = (byte)(scan.ConstData.ChipRegisterGroups[i].Blue & 0xFF);
                    arrTemp[i * 8 + 5] = (byte)(scan.ConstData.ChipRegisterGroups[i].Blue >> 8 & 0xFF);
                    arrTemp[i * 8 + 6] = (byte)(scan.ConstData.ChipRegisterGroups[i].VRed & 0xFF);
                    arrTemp[i * 8 + 7] = (byte)(scan.ConstData.ChipRegisterGroups[i].VRed >> 8 & 0xFF);
                }
                //购买芯片特殊处理-----node VRed附加
                arrTemp[768] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Red & 0xFF);
                arrTemp[768 + 1] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Red >> 8 & 0xFF);
                arrTemp[768 + 2] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Green & 0xFF);
                arrTemp[768 + 3] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Green >> 8 & 0xFF);
                arrTemp[768 + 4] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Blue & 0xFF);
                arrTemp[768 + 5] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].Blue >> 8 & 0xFF);
                arrTemp[768 + 6] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].VRed & 0xFF);
                arrTemp[768 + 7] = (byte)(scan.ConstData.ChipRegisterGroups[scan.ConstData.ChipRegisterGroups.Length - 1].VRed >> 8 & 0xFF);

                return arrTemp;
            }
            else
            {
                return arr;
            }
        }

        /// <summary>
        /// Maps each cabinet data-group number to its position when groups are read row by row,
        /// ordered by the Y, then the X, of each group's top-left point. Worked: if reading order
        /// yields groups 2, 0, 1, entry 0 is 1, entry 1 is 2 and entry 2 is 0. Numbers that do not
        /// occur map to 0xFF, and the map is padded with 0xFF up to LogicalDataGroupCount. Returns
        /// null for a missing cabinet or module list, and for any exception inside.
        /// </summary>
        public byte[] GetIrCabinetGroupDataOutputOnfo(CabinetConstructionInfo irCabinetProp)
        {
            #region
            //以模组数据组的Y轴最小值作为行关系，X轴最小值作为列关系
            #endregion
            List<byte> temp = new List<byte>();
            if (irCabinetProp == null || irCabinetProp.ModuleInfos == null || irCabinetProp.ModuleInfos.Length == 0)
            {
                return null;
            }
            else
            {
                try
                {
                    // Each group gets the offset of its top-left point within the cabinet, one
                    // entry per cabinet group number.
                    List<OneGroupInCabinet> oneCabinetGroupinfo = GetIrRegularCabinetEachGroupOffset(irCabinetProp.ModuleInfos.ToList());
                    if (oneCabinetGroupinfo != null)
                    {
                        #region oneCabinetGroupinfo进行根据行序排序
                        // An exchange sort by OffSetY. Groups with equal Y may change their
                        // relative order, which the X sort below then settles.
                        for (int i = 0; i < oneCabinetGroupinfo.Count; i++)
                        {
                            for (int j = i + 1; j < oneCabinetGroupinfo.Count; j++)
                            {
                                if (oneCabinetGroupinfo[j].OffSetY < oneCabinetGroupinfo[i].OffSetY)
                                {
                                    OneGroupInCabinet temp2 = oneCabinetGroupinfo[j];
                                    oneCabinetGroupinfo[j] = oneCabinetGroupinfo[i];
                                    oneCabinetGroupinfo[i] = temp2;
                                }
                            }
                        }

                        // After the sort, GroupBy yields the rows in ascending Y. They are
                        // appended as allMain enumerates its keys, each row sorted by X.
                        Dictionary<int, List<OneGroupInCabinet>> allMain = oneCabinetGroupinfo.GroupBy(item => item.OffSetY).ToDictionary(x => x.Key, y => y.ToList());
                        oneCabinetGroupinfo.Clear();
                        foreach (int rowOffsetY in allMain.Keys)
                        {
                            List<OneGroupInCabinet> tem = allMain[rowOffsetY].OrderBy(oneGroup => oneGroup.OffSetX).ToList();
                            //能排序成功需要加ToList()
                            oneCabinetGroupinfo.AddRange(tem);
                        }
                        #endregion
                        #region 生成组序映射

                        // Distinct group numbers in reading order; the position of a number in
                        // tempBytes is the value written for it.
                        List<byte> tempBytes = new List<byte>();
                        for (int i = 0; i < oneCabinetGroupinfo.Count; i++)
                        {
                            if (!tempBytes.Contains((byte)(oneCabinetGroupinfo[i].GroupIndexInCabinet)))
                            {
                                tempBytes.Add((byte)(oneCabinetGroupinfo[i].GroupIndexInCabinet));
                            } 
                        }
                        // Max throws on an empty list, which the catch below turns into null.
                        int maxGroupInCabinetTemp = tempBytes.Max() + 1;//取出实际最大组号+1

                        int maxGroupCount = Math.Max(maxGroupInCabinetTemp, irCabinetProp.LogicalDataGroupCount);
                        for (int i = 0; i < maxGroupCount; i++)
                        {
                            if (tempBytes.Contains((byte)i))
                            {
                                temp.Add((byte)(tempBytes.IndexOf((byte)i)));
                            }
                            else
                            {
                                temp.Add(0xFF);
                            }
                        }
                        #endregion
                    }

                }
                catch (Exception)
                {
                    return null;
                }
            }
            return temp.ToArray();
        }
        /// <summary>
        /// Position of one data group inside the cabinet and its cabinet-wide group number; a
        /// record used for sorting and lookup by the two methods around it.
        /// </summary>
        class OneGroupInCabinet
        {
            public int OffSetX { get; set; }
            public int OffSetY { get; set; }
            public int GroupIndexInCabinet { get; set; }
        }

        /// <summary>
        /// 获取不规则模组内部结构布局
        /// </summary>
        /// <param name="moduleInfoList"></param>
        /// <returns></returns>
        private List<OneGroupInCabinet> GetIrRegularCabinetEachGroupOffset(List<ModuleInfo> moduleInfoList)
        {
            // For every group of every module, the top-left corner is the smallest X and the
            // smallest Y among the module's points with that data-group index and non-negative
            // coordinates, plus the module's own offset. The two minima are taken independently,
            // so they may come from different points, and a group with no points sits at (0, 0).
            // Only the first group seen for each cabinet group number is kept. Worked: points
            // (3,5) and (2,9) in a module at offset (100,0) give (102,5).
            List<OneGroupInCabinet> temp = new List<OneGroupInCabinet>();
            if (moduleInfoList == null || !(moduleInfoList.Count > 0))
            {
                return null;
            }
            else
            {
                foreach (ModuleInfo item in moduleInfoList)
                {
                    // Points are indexed by their data-group index, so each module group can find
                    // its points by DataGroupInModule.
                    Dictionary<int, List<ModulePointInfo>> tobeMatched = item.ModulePointInfos.GroupBy(group => group.DataGroupIndex).ToDictionary(x=>x.Key,y=>y.ToList());
                    ModuleGroupInfo[] moduleGroups = item.ModuleGroupInfoArr;
                    for (int oneGroup = 0; oneGroup < moduleGroups.Length; oneGroup++)
                    {
                        int oneGroupX = 0;
                        int oneGroupY = 0;
                        if (tobeMatched != null && tobeMatched.ContainsKey(moduleGroups[oneGroup].DataGroupInModule))
                        {
                            // If every point of a matched group has a negative coordinate, the
                            // list is empty and Min throws, which the caller turns into null.
                            List<ModulePointInfo> xyList = tobeMatched[moduleGroups[oneGroup].DataGroupInModule].FindAll(info => info.X >= 0 && info.Y >= 0);
                            List<int> xValues = xyList.Select(item1 => item1.X).ToList();
                            List<int> yValues = xyList.Select(item1 => item1.Y).ToList();
                            oneGroupX = xValues.Min() + item.OffsetX;//最小X+module口X坐标
                            oneGroupY = yValues.Min() + item.OffsetY;//最小Y+module口Y坐标
                        }
                        OneGroupInCabinet constructTemp = new OneGroupInCabinet();
                        constructTemp.OffSetX = oneGroupX;
                        constructTemp.OffSetY = oneGroupY;
                        constructTemp.GroupIndexInCabinet = moduleGroups[oneGroup].DataGroupInCabinet;
                        int matchIndex = temp.FindIndex(item1 => item1.GroupIndexInCabinet == moduleGroups[oneGroup].DataGroupInCabinet);
                        if (matchIndex < 0)
                        {
                            temp.Add(constructTemp);
                        }
                    }
                }

                return temp;
            }
        }

        /// <summary>
        /// 获取实际显示的组
        /// </summary>
        /// <param name="data"></param>
        /// <param name="irCabinetProp"></param>
        /// <returns></returns>
        public bool GetRealPhysicalGroup(out List<byte> data, CabinetConstructionInfo irCabinetProp)
        {
            // Collects each cabinet data-group number used by a group whose DataGroupInModule is
            // not -1, without duplicates. The dictionary maps a number to itself and serves as a
            // set. Only the first DataGroupCount entries of each ModuleGroupInfoArr are visited.
            // Any exception, such as a null cabinet or an array shorter than DataGroupCount,
            // returns false with data left empty.
            data = new List<byte>();
            Dictionary<int, int> dicIndex = new Dictionary<int, int>();
            try
            {
                for (int i = 0; i < irCabinetProp.ModuleInfos.Count(); i++)
                {
                    for (int j = 0; j < irCabinetProp.ModuleInfos[i].DataGroupCount; j++)
                    {
                        if (irCabinetProp.ModuleInfos[i].ModuleGroupInfoArr[j].DataGroupInModule == -1)
                        {
                            continue;
                        }

                        int dataGroupInCabinet = irCabinetProp.ModuleInfos[i].ModuleGroupInfoArr[j].DataGroupInCabinet;
                        if (!dicIndex.ContainsKey(dataGroupInCabinet))
                        {
                            dicIndex.Add(dataGroupInCabinet, dataGroupInCabinet);
                        }
                    }
                }
                foreach (var item in dicIndex)
                {
                    data.Add((byte)item.Value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 光源RGB亮度数据
        /// </summary>
        /// <param name="scan"></param>
        /// <returns></returns>
        public byte[] RGBBrightnessData(ReceiverCard scan)
        {
            // Scales each color percentage to 10 bits (0–1023) and writes it as two bytes, low
            // first, in R, G, B order. Worked: 100 gives 1023, i.e. 0xFF, 0x03; 50 gives 511, i.e.
            // 0xFF, 0x01.
            byte[] bTemp = new byte[6];
            bTemp[0] = (byte)((scan.VarData.DisplayParam.RGBBrightness.RBrightpercent*1023 / 100) & 0xFF);
            bTemp[1] = (byte)(((scan.VarData.DisplayParam.RGBBrightness.RBrightpercent * 1023 / 100) >> 8) & 0xFF);
            bTemp[2] = (byte)((scan.VarData.DisplayParam.RGBBrightness.GBrightpercent * 1023 / 100) & 0xFF);
            bTemp[3] = (byte)(((scan.VarData.DisplayParam.RGBBrightness.GBrightpercent * 1023 / 100) >> 8) & 0xFF);
            bTemp[4] = (byte)((scan.VarData.DisplayParam.RGBBrightness.BBrightpercent * 1023 / 100) & 0xFF);
            bTemp[5] = (byte)(((scan.VarData.DisplayParam.RGBBrightness.BBrightpercent * 1023 / 100) >> 8) & 0xFF);
            return bTemp;
        }

        /// <summary>
        /// Accepts a topology only if it has at least one point and no point has NumOnThisBus or
        /// GroupNum of 255, a negative width or height, or BusIndex 255 while present. An absent
        /// point may keep BusIndex 255.
        /// </summary>
        private bool CheckFlashTopologyValid(ModuleFlashInfo flashPTopology)
        {
            if (flashPTopology == null || flashPTopology.FlashMessages == null || flashPTopology.FlashMessages.Length == 0)
            {
                return false;
            }

            foreach (FlashMessageInfo item in flashPTopology.FlashMessages)
            {
                if ((item.FlashExist && item.BusIndex == 255) || item.NumOnThisBus == 255 || item.Width < 0 || item.Height < 0 || item.GroupNum == 255)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Overlays chip-specific control bytes 490–493 from the getBaseProp JSON onto a full
        /// 512-byte block. It does nothing for a null card, a shorter array or a null chip result.
        /// </summary>
        private void TBS6330DataToArray(ReceiverCard scan, ref byte[] data)
        {
            if (scan == null || data == null || data.Length < 512)
            {
                return;
            }
            object group = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)scan.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType, "getBaseProp");
            if (group == null)
            {
                return;
            }
            JObject baseProp = JsonConvert.DeserializeObject(group.ToString()) as JObject;

            // An absent key leaves the earlier value in byte 490 or 491, and a present key whose
            // value does not parse as a byte throws.
            if (baseProp["RegCfgMode"] != null)
            {
                data[490] = byte.Parse(baseProp["RegCfgMode"].ToString());
            }
            if (baseProp["CfgRegNum"] != null)
            {
                data[491] = byte.Parse(baseProp["CfgRegNum"].ToString());
            }
            // Byte 492 is always written from the card, whatever the JSON holds.
            data[492] = scan.ConstData.CapabilityParam.Driver24BitEn;
            // Byte 493 is replaced only when all four keys are present. The fields are placed at
            // shifts 6, 4, 2 and 0: end mode, count mode, DCLK mode, continuation. Worked: 1, 0,
            // 2, 1 gives 0x40 | 0x08 | 0x01 = 0x49.
            if (baseProp["DrivedDclkModeContinuation"] != null && baseProp["DrivedDclkMode"] != null && baseProp["LatchCountMode"] != null && baseProp["LacthEndMode"] != null)
            {
                data[493] = (byte)(byte.Parse(baseProp["LacthEndMode"].ToString()) << 6 | byte.Parse(baseProp["LatchCountMode"].ToString()) << 4 | byte.Parse(baseProp["DrivedDclkMode"].ToString()) << 2 | byte.Parse(baseProp["DrivedDclkModeContinuation"].ToString()));
            }
        }
    }
}
