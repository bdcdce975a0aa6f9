/*
 * Converts a cabinet's module layout into a run-line point table and then into bytes.
 * CalculateRunLines resets each group entry's run-line connect index and orders the modules by X,
 * then Y. It then counts the data groups, finds the largest group's point total and reverses the
 * connect indices inside each group. Next it fills a table indexed by group, scan row and slot
 * with cabinet coordinates, padding shorter groups at the front with PumpDataFlag so every group
 * ends at the same slot. Finally it flattens the table, encodes each entry as y * Width + x and
 * writes it little-endian, while UpdateCabinetDataGroup only refreshes the three group counts.
 */
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanBoardAccessor
{
    public class RunLineDataCalculateOperate : AbstractService<RunLineDataCalculateOperate>
    {
        /// <summary>
        /// Marks a table slot that no module point fills; every slot starts with this value, and it
        /// is copied unchanged into the output in place of a y * Width + x value.
        /// </summary>
        private const int PumpDataFlag = 1358954495;

        /// <summary>
        /// Returns the largest ScanType among the modules, which sets how many scan rows each group
        /// has in the point table; an empty list gives 0, so the table and the output are empty.
        /// </summary>
        private int GetMaxScanMode(List<ModuleInfo> moduleListInCabinet)
        {
            int maxScanType = 0;
            foreach (var moduleInfo in moduleListInCabinet)
            {
                if (maxScanType < moduleInfo.ScanType)
                {
                    maxScanType = moduleInfo.ScanType;
                }
            }
            return maxScanType;
        }

        //获取数据组数量
        private int GetRealDataGroupCount(List<ModuleInfo> moduleListInCabinet)
        {
            // Collects distinct non-negative DataGroupInCabinet values; modules with a null or
            // empty group array, and negative group numbers, add nothing. For groups {0, 2, 2} the
            // count is 2.
            List<int> tDataGroups = new List<int>();
            foreach (var moduleInfo in moduleListInCabinet)
            {
                if (moduleInfo.ModuleGroupInfoArr != null && moduleInfo.ModuleGroupInfoArr.Length > 0)
                {
                    foreach (var moduleGroupInfo in moduleInfo.ModuleGroupInfoArr)
                    {
                        if (moduleGroupInfo.DataGroupInCabinet >= 0
                            && !tDataGroups.Contains(moduleGroupInfo.DataGroupInCabinet))
                        {
                            tDataGroups.Add(moduleGroupInfo.DataGroupInCabinet);
                        }
                    }
                }
            }
            return tDataGroups.Count;
        }

        /// <summary>
        /// Returns the larger of the highest group number plus one and the distinct-group count, so
        /// gaps in the numbering still count as groups. For groups {0, 2} this is the larger of 3
        /// and 2, giving 3; negative group numbers contribute at most 0.
        /// </summary>
        private int GetPhysicalDataGroupCount(List<ModuleInfo> moduleListInCabinet)
        {
            int maxDataGroupInCabinet = 0;
            foreach (var moduleInfo in moduleListInCabinet)
            {
                foreach (var moduleGourpInfo in moduleInfo.ModuleGroupInfoArr)
                {
                    maxDataGroupInCabinet = Math.Max(maxDataGroupInCabinet, moduleGourpInfo.DataGroupInCabinet + 1);
                }
            }

            int realDataGroupCount = GetRealDataGroupCount(moduleListInCabinet);

            return Math.Max(maxDataGroupInCabinet, realDataGroupCount);
        }

        /// <summary>
        /// Sums TotalPointInTable per data group and returns the largest sum, which becomes the
        /// slot count of every group in the table. A module is added once for each of its group
        /// entries in that group, and entries whose group lies outside 0..physicalDataGroupCount-1
        /// are ignored.
        /// </summary>
        private int GetMaxSumOfScanPointInGroup(List<ModuleInfo> sortedModuleList, int physicalDataGroupCount, out Dictionary<int, int> eachGroupTotalPointInTable, out List<int[]> eachSubGroupContainPointArrayList)
        {
            int maxSumOfScanPointInGroup = 0;
            eachGroupTotalPointInTable = new Dictionary<int, int>();
            eachSubGroupContainPointArrayList = new List<int[]>();
            for (int i = 0; i < physicalDataGroupCount; i++)
            {
                // Each group gets 255 cells indexed by connect index, so connect indices at this
                // point must be below 255.
                eachSubGroupContainPointArrayList.Add(new int[255]);
                eachGroupTotalPointInTable.Add(i, 0);
            }

            for (int m = 0; m < sortedModuleList.Count; m++)
            {
                int groupCountInModule = sortedModuleList[m].ModuleGroupInfoArr.Length;

                for (int n = 0; n < groupCountInModule; n++)
                {
                    int dataGroup = sortedModuleList[m].ModuleGroupInfoArr[n].DataGroupInCabinet;
                    int connectIndex = sortedModuleList[m].ModuleGroupInfoArr[n].ConnectIndexOfRunLine;

                    if (dataGroup >= 0 && dataGroup < physicalDataGroupCount)
                    {
                        eachGroupTotalPointInTable[dataGroup] += sortedModuleList[m].TotalPointInTable;

                        // Stores rather than adds the module's point count under its connect
                        // index, so a later module with the same group and index replaces the
                        // earlier value.
                        eachSubGroupContainPointArrayList[dataGroup][connectIndex] = sortedModuleList[m].TotalPointInTable;
                    }
                }
            }

            // Example: group totals {0: 128, 1: 96} give a result of 128.
            foreach (var pointInDataGroup in eachGroupTotalPointInTable.Values)
            {
                maxSumOfScanPointInGroup = Math.Max(maxSumOfScanPointInGroup, pointInDataGroup);
            }
            return maxSumOfScanPointInGroup;
        }

        /// <summary>
        /// Maps data group to connect index to summed TotalPointInTable, with no range filter on
        /// group numbers. It is called after the connect indices have been reversed, so its inner
        /// keys are the reversed indices.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> GetSubGroupPointDictionary(List<ModuleInfo> sortedModuleList)
        {
            Dictionary<int, Dictionary<int, int>> dictionary = new Dictionary<int, Dictionary<int, int>>();

            for (int m = 0; m < sortedModuleList.Count; m++)
            {
                int groupCountInModule = sortedModuleList[m].ModuleGroupInfoArr.Length;

                for (int n = 0; n < groupCountInModule; n++)
                {
                    int dataGroup = sortedModuleList[m].ModuleGroupInfoArr[n].DataGroupInCabinet;
                    int connectIndex = sortedModuleList[m].ModuleGroupInfoArr[n].ConnectIndexOfRunLine;

                    if (dictionary.ContainsKey(dataGroup))
                    {
                        if (dictionary[dataGroup].ContainsKey(connectIndex))
                        {
                            dictionary[dataGroup][connectIndex] += sortedModuleList[m].TotalPointInTable;
                        }
                        else
                        {
                            dictionary[dataGroup].Add(connectIndex, sortedModuleList[m].TotalPointInTable);
                        }
                    }
                    else
                    {
                        Dictionary<int, int> subconnectDic = new Dictionary<int, int>();
                        subconnectDic.Add(connectIndex, sortedModuleList[m].TotalPointInTable);
                        dictionary.Add(dataGroup, subconnectDic);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Returns how many leading slots a group leaves empty so that its points end at the last
        /// slot: the maximum minus the group's total. Example: a maximum of 128 and a group total
        /// of 96 give 32, so slots 0..31 keep PumpDataFlag. A group number outside the dictionary
        /// gives the full maximum.
        /// </summary>
        private int GetOffSetPoint(int maxSumOfScanPointInGroup, Dictionary<int, int> eachGroupTotalPointInTable, List<int[]> eachSubGroupContainPointArrayList, int groupIndex, int connectIndex)
        {
            int offsetPoint;
            if (groupIndex < 0 || groupIndex >= eachGroupTotalPointInTable.Count)
            {
                offsetPoint = maxSumOfScanPointInGroup;
            }
            else
            {
                offsetPoint = maxSumOfScanPointInGroup - eachGroupTotalPointInTable[groupIndex];
            }

            return offsetPoint;
        }

        /// <summary>
        /// Sums the points of every lower connect index in the same group, which is where this
        /// entry's points start after the entries cascaded before it. Example: index 1 holds 64
        /// points and index 2 holds 32, so index 3 gets 96 and index 1 gets 0.
        /// </summary>
        private int GetConnectPointNum(Dictionary<int, Dictionary<int, int>> groupPointNumDic, int groupIndex, int connectIndex)
        {
            int num = 0;

            if (groupPointNumDic.ContainsKey(groupIndex))
            {
                for (int i = 0; i < connectIndex; i++)
                {
                    if (groupPointNumDic[groupIndex].ContainsKey(i))
                    {
                        num += groupPointNumDic[groupIndex][i];
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Places one module's points for one group into the shared table. Each point lands in its
        /// scan row at slot PositionIndex + connectPoint + offsetPoint and holds [x + biasX, y +
        /// biasY].
        /// </summary>
        private void ResetGroupPointTable(ref List<List<List<int[]>>> pointTableArrayListListList, int groupIndex, int connectIndex, int totalPointInTable, int offsetPoint, List<ModulePointInfo[]> subGroupPointTableList, int biasX, int biasY, int lineBias, ModuleDataDirectionType dataDirection, int connectPoint)
        {
            // row是height
            for (int row = 0; row < subGroupPointTableList.Count; row++)
            {
                for (int col = 0; col < subGroupPointTableList[row].Length; col++)
                {
                    int x = subGroupPointTableList[row][col].X;
                    int y = subGroupPointTableList[row][col].Y;
                    // Cells still at the -1/-1 filler from GetSubGroupPointTableDatas have no
                    // point and are skipped; a cell with only one negative coordinate is still
                    // written.
                    if (x < 0 && y < 0)
                    {
                        continue;
                    }

                    int bias_x = x + biasX;

                    // lineBias shifts X for one direction type and Y for the other;
                    // CalculatePointInTable passes 0, so neither branch changes the value there.
                    if (dataDirection == ModuleDataDirectionType.BottomLeft2TopRight)
                    {
                        bias_x -= lineBias;
                    }

                    int bias_y = y + biasY;
                    if (dataDirection == ModuleDataDirectionType.TopRight2BottomLeft)
                    {
                        bias_y -= lineBias;
                    }
                    int dataGroupInCabinet = groupIndex;
                    int scanIndex = subGroupPointTableList[row][col].ScanIndex;
                    // Example: PositionIndex 5, connectPoint 64 and offsetPoint 32 give slot 101;
                    // the slot must be below maxSumOfScanPointInGroup or the list indexer throws.
                    int positionIndex = subGroupPointTableList[row][col].PositionIndex + connectPoint + offsetPoint;

                    pointTableArrayListListList[dataGroupInCabinet][scanIndex][positionIndex][0] = bias_x;
                    pointTableArrayListListList[dataGroupInCabinet][scanIndex][positionIndex][1] = bias_y;
                }
            }
        }

        /// <summary>
        /// 获取srsubGroupPointTableDatas数据
        /// </summary>
        /// <param name="pointInfoArray"></param>
        /// <param name="groupInfoArr"></param>
        /// <param name="maxGroupHeight">最大扫描类型</param>
        /// <param name="maxGroupWidth">srsubGroupPointTableDatas内部数组横坐标的长度，为该模组里的最大点数</param>
        /// <returns></returns>
        private Dictionary<int, List<ModulePointInfo[]>> GetSubGroupPointTableDatas(ModulePointInfo[] pointInfoArray, ModuleGroupInfo[] groupInfoArr, int maxGroupHeight, int maxGroupWidth)
        {
            Dictionary<int, List<ModulePointInfo[]>> dictionary = new Dictionary<int, List<ModulePointInfo[]>>();

            // The first pass collects the distinct cabinet data groups that the points map to
            // through ModuleGroupInfo.GetDataGroupInCabinet, so only those groups receive a grid.
            List<int> tDataGroups = new List<int>();
            if (pointInfoArray != null && pointInfoArray.Length > 0)
            {
                for (int n = 0; n < pointInfoArray.Length; n++)
                {
                    int dataGroup = ModuleGroupInfo.GetDataGroupInCabinet(groupInfoArr, pointInfoArray[n].DataGroupIndex);
                    if (!tDataGroups.Contains(dataGroup))
                    {
                        tDataGroups.Add(dataGroup);
                    }
                }
            }

            for (int i = 0; i < tDataGroups.Count; i++)
            {
                List<ModulePointInfo[]> mpis = new List<ModulePointInfo[]>();
                for (int j = 0; j < maxGroupHeight; j++)
                {
                    ModulePointInfo[] array = new ModulePointInfo[maxGroupWidth];
                    // Every cell starts as X = -1, Y = -1, which ResetGroupPointTable treats as
                    // empty.
                    for (int k = 0; k < maxGroupWidth; k++)
                    {
                        array[k] = new ModulePointInfo()
                        {
                            X = -1,
                            Y = -1
                        };
                    }
                    mpis.Add(array);
                }

                dictionary.Add(tDataGroups[i], mpis);
            }

            if (pointInfoArray != null && pointInfoArray.Length > 0)
            {
                for (int m = 0; m < pointInfoArray.Length; m++)
                {
                    ModulePointInfo pointInfo = pointInfoArray[m];

                    int dataGroup = ModuleGroupInfo.GetDataGroupInCabinet(groupInfoArr, pointInfo.DataGroupIndex);

                    // ScanIndex must be below maxGroupHeight and PositionIndex below
                    // maxGroupWidth, or the indexer throws; a second point in the same cell
                    // replaces the first.
                    dictionary[dataGroup][pointInfo.ScanIndex][pointInfo.PositionIndex] = pointInfo;
                }
            }

            return dictionary;
        }

        /// <summary>
        /// 按照列顺序横竖排序
        /// </summary>
        /// <param name="cabinetConstructionInfo"></param>
        /// <returns></returns>
        private List<ModuleInfo> SortModuleInfosByN(CabinetConstructionInfo cabinetConstructionInfo)
        {
            ModuleInfo[] moduleInfoArr = cabinetConstructionInfo.ModuleInfos;
            ModuleInfo[] sortedModuleInfos = new ModuleInfo[0];

            // Insertion sort by ascending OffsetX, then ascending OffsetY, so modules are ordered
            // column by column. Each step finds the first placed module that should follow the
            // current one and rebuilds the array around that position, which takes quadratic time.
            for (int i = 0; i < moduleInfoArr.Length; i++)
            {
                ModuleInfo currentModuleInfo = moduleInfoArr[i];
                if (sortedModuleInfos.Length == 0)
                {
                    sortedModuleInfos = sortedModuleInfos.AppendRefrence(currentModuleInfo);
                }
                else
                {
                    // Defaults to the end when no placed module should follow the current one.
                    int insertIndex = sortedModuleInfos.Length;
                    for (int m = 0; m < sortedModuleInfos.Length; m++)
                    {
                        ModuleInfo sortedModuleInfo = sortedModuleInfos[m];
                        if (currentModuleInfo.OffsetX < sortedModuleInfo.OffsetX)
                        {
                            insertIndex = m;
                            break;
                        }
                        else if (currentModuleInfo.OffsetX == sortedModuleInfo.OffsetX
                            && currentModuleInfo.OffsetY <= sortedModuleInfo.OffsetY)
                        {
                            // Because the test uses <=, a module with the same X and Y goes before
                            // the one already placed, so among identical positions the later
                            // modules come first.
                            insertIndex = m;
                            break;
                        }
                    }

                    ModuleInfo[] temps = new ModuleInfo[0];
                    temps = temps.CopyRefrence(sortedModuleInfos.SliceRefrence(0, insertIndex));
                    temps = temps.AppendRefrence(currentModuleInfo);
                    temps = temps.AppendRefrence(sortedModuleInfos.SliceRefrence(insertIndex));
                    sortedModuleInfos = temps;
                }
            }

            return sortedModuleInfos.ToList();
        }

        /// <summary>
        /// Builds a table indexed as [data group][scan row][slot] of [x, y] pairs and starts every
        /// pair at PumpDataFlag. It then places each module's points per group entry, using
        /// GetOffSetPoint for the front padding and GetConnectPointNum for the cascade position.
        /// </summary>
        public List<List<List<int[]>>> CalculatePointInTable(List<ModuleInfo> sortModules, int maxScanMode, int maxSumOfScanPointInGroup, int logicalTotalDataGroupNum, Dictionary<int, int> eachGroupTotalPointInTable, List<int[]> eachSubGroupContainPointArrayList)
        {
            List<List<List<int[]>>> pointTable = new List<List<List<int[]>>>();

            // The table is sized by the logical group count while the offsets come from
            // physical-group totals; a data group index at or beyond the logical count makes
            // ResetGroupPointTable throw, and the exception is passed on to the caller.
            for (int i = 0; i < logicalTotalDataGroupNum; i++)
            {
                List<List<int[]>> lists = new List<List<int[]>>();
                for (int j = 0; j < maxScanMode; j++)
                {
                    List<int[]> arrList = new List<int[]>();
                    for (int k = 0; k < maxSumOfScanPointInGroup; k++)
                    {
                        arrList.Add(new int[2] { PumpDataFlag, PumpDataFlag });
                    }
                    lists.Add(arrList);
                }
                pointTable.Add(lists);
            }

            //Key是总数据组
            Dictionary<int, Dictionary<int, int>> groupPointNumDic = GetSubGroupPointDictionary(sortModules);

            for (int m = 0; m < sortModules.Count; m++)
            {
                int groupCountInModule = sortModules[m].ModuleGroupInfoArr.Length;
                // The grid width is the module's own TotalPointInTable, so each of its points
                // needs a PositionIndex below that count.
                Dictionary<int, List<ModulePointInfo[]>> SubGroupPointTableDatas = GetSubGroupPointTableDatas(sortModules[m].ModulePointInfos, sortModules[m].ModuleGroupInfoArr, maxScanMode, sortModules[m].TotalPointInTable);

                for (int n = 0; n < groupCountInModule; n++)
                {
                    int dataGroup = sortModules[m].ModuleGroupInfoArr[n].DataGroupInCabinet;
                    int connectIndex = sortModules[m].ModuleGroupInfoArr[n].ConnectIndexOfRunLine;

                    ModuleDataDirectionType dataDirection = sortModules[m].DataDirectionType;

                    int moduleBiasX = sortModules[m].OffsetX;
                    int moduleBiasY = sortModules[m].OffsetY;

                    // A group entry whose group has no points in this module writes nothing.
                    if (!SubGroupPointTableDatas.ContainsKey(dataGroup))
                    {
                        continue;
                    }

                    //当前dataGroup第一个outIndxe的点表开始的偏移量
                    int offsetPoint = GetOffSetPoint(maxSumOfScanPointInGroup, eachGroupTotalPointInTable,
                        eachSubGroupContainPointArrayList, dataGroup, connectIndex);

                    int connectPoint = GetConnectPointNum(groupPointNumDic, dataGroup, connectIndex);

                    //将当前模组进行填充
                    ResetGroupPointTable(ref pointTable, dataGroup, connectIndex, sortModules[m].TotalPointInTable,
                        offsetPoint, SubGroupPointTableDatas[dataGroup], moduleBiasX, moduleBiasY, 0,
                        sortModules[m].DataDirectionType, connectPoint);
                }
            }

            return pointTable;
        }

        /// <summary>
        /// Encodes little-endian at 2 bytes per value (keeping the low 16 bits) or 4 bytes per
        /// value (the whole int). Example: 515 becomes 03 02 in 2-byte mode and 03 02 00 00 in
        /// 4-byte mode.
        /// </summary>
        private byte[] GetPointTableFromSZ(bool isLargePayLoad, int[] zs)
        {
            int nBytesForDataOfOneGroup = 2;
            if (isLargePayLoad)
                nBytesForDataOfOneGroup = 4;

            byte[] bytes = new byte[zs.Length * nBytesForDataOfOneGroup];
            for (int i = 0; i < zs.Length; ++i)
            {
                if (!isLargePayLoad)
                {
                    bytes[i * nBytesForDataOfOneGroup] = (byte)zs[i];
                    bytes[i * nBytesForDataOfOneGroup + 1] = (byte)(zs[i] >> 8);
                }
                else
                {
                    bytes[i * nBytesForDataOfOneGroup] = (byte)zs[i];
                    bytes[i * nBytesForDataOfOneGroup + 1] = (byte)(zs[i] >> 8);
                    bytes[i * nBytesForDataOfOneGroup + 2] = (byte)(zs[i] >> 16);
                    bytes[i * nBytesForDataOfOneGroup + 3] = (byte)(zs[i] >> 24);
                }
            }
            return bytes;
        }

       

        /// <summary>
        /// For each logical group, reverses the order of the connect indices in place using new =
        /// max - old + 1. Example: 0, 1, 2 become 3, 2, 1. Groups numbered at or above the logical
        /// count keep their indices.
        /// </summary>
        private void ModuleCascadePretreat(List<ModuleInfo> sortModules, int logicalTotalDataGroupCount)
        {
            for (int i = 0; i < logicalTotalDataGroupCount; i++)
            {
                int maxConnectIndex = GetMaxConnectIndex(sortModules, i);
                ModifyConnectIndex(sortModules, i, maxConnectIndex);
            }
        }

        /// <summary>
        /// Returns the highest ConnectIndexOfRunLine among the entries of one group, or 0 when none
        /// match.
        /// </summary>
        private int GetMaxConnectIndex(List<ModuleInfo> sortModules, int logicalTotalDataGroup)
        {
            int maxConnectIndex = 0;
            foreach (var moduleInfo in sortModules)
            {
                foreach (var groupInfo in moduleInfo.ModuleGroupInfoArr)
                {
                    if (groupInfo.DataGroupInCabinet == logicalTotalDataGroup)
                    {
                        maxConnectIndex = Math.Max(maxConnectIndex, groupInfo.ConnectIndexOfRunLine);
                    }
                }
            }
            return maxConnectIndex;
        }

        private void ModifyConnectIndex(List<ModuleInfo> sortModules, int logicalTotalDataGroup, int maxConnectIndex)
        {
            foreach (var moduleInfo in sortModules)
            {
                foreach (var groupInfo in moduleInfo.ModuleGroupInfoArr)
                {
                    if (groupInfo.DataGroupInCabinet == logicalTotalDataGroup)
                    {
                        // The objects changed here are the cabinet's own group entries, so the
                        // reversal remains on the cabinet after CalculateRunLines returns.
                        groupInfo.ConnectIndexOfRunLine = maxConnectIndex - groupInfo.ConnectIndexOfRunLine + 1;
                    }
                }
            }
        }


        /// <summary>
        /// Copies ConnectIndex into ConnectIndexOfRunLine for every entry, so the reversal always
        /// starts from ConnectIndex and repeated CalculateRunLines calls give the same indices.
        /// </summary>
        private void PrepareConnectIndex(CabinetConstructionInfo cabinetConstructionInfo)
        {
            foreach (var moduleInfo in cabinetConstructionInfo.ModuleInfos)
            {
                foreach (var groupInfo in moduleInfo.ModuleGroupInfoArr)
                {
                    groupInfo.ConnectIndexOfRunLine = groupInfo.ConnectIndex;
                }
            }
        }

        /// <summary>
        /// Recomputes and stores the physical, real and logical group counts the same way
        /// CalculateRunLines does, without touching connect indices or building a table.
        /// </summary>
        public void UpdateCabinetDataGroup(CabinetConstructionInfo cabinetConstructionInfo)
        {
            List<ModuleInfo> sortedModules = SortModuleInfosByN(cabinetConstructionInfo);

            int realDataGroupCount = GetRealDataGroupCount(sortedModules);
            int physicalDataGroupCount = GetPhysicalDataGroupCount(sortedModules);
            cabinetConstructionInfo.PhysicalDataGroupCount = physicalDataGroupCount;
            cabinetConstructionInfo.RealDataGroupCount = realDataGroupCount;

            int logicalTotalDataGroupCount = DMCustomTransform.RealDataGroupToLogicalFourthGeneration(physicalDataGroupCount, (ModuleScreenDriverType)cabinetConstructionInfo.ModuleScreenDriverType);
            cabinetConstructionInfo.LogicalDataGroupCount = logicalTotalDataGroupCount;
        }

        public byte[] CalculateRunLines(CabinetConstructionInfo cabinetConstructionInfo)
        {
            // Must run before the cascade reversal below; otherwise the indices left by an earlier
            // call would be reversed again.
            PrepareConnectIndex(cabinetConstructionInfo);
            // Makes GetPointTableFromSZ always use 4 bytes per value, and leaves the flag set on
            // the cabinet.
            cabinetConstructionInfo.IsLargePayLoad = true;
            List<ModuleInfo> sortedModules = SortModuleInfosByN(cabinetConstructionInfo);//按照4帧速，1M1700规则排序

            int realDataGroupCount = GetRealDataGroupCount(sortedModules);//统计真实驱动芯片数量
            int physicalDataGroupCount = GetPhysicalDataGroupCount(sortedModules);//统计物理驱动芯片数量
            cabinetConstructionInfo.PhysicalDataGroupCount = physicalDataGroupCount;
            cabinetConstructionInfo.RealDataGroupCount = realDataGroupCount;

            //使用逻辑驱动芯片个数做为计算基准；
            int logicalTotalDataGroupCount_PhysicalMode = DMCustomTransform.RealDataGroupToLogicalFourthGeneration(physicalDataGroupCount, (ModuleScreenDriverType)cabinetConstructionInfo.ModuleScreenDriverType);

            int maxScanMode = GetMaxScanMode(sortedModules);//获取最大1，2，4，8，16
            cabinetConstructionInfo.LogicalDataGroupCount = logicalTotalDataGroupCount_PhysicalMode;


            Dictionary<int, int> eachGroupTotalPointInTable;
            List<int[]> eachSubGroupContainPointArrayList;

            // Runs before ModuleCascadePretreat, so the per-index array sees the copied indices
            // while CalculatePointInTable sees the reversed ones; the group totals do not depend
            // on the indices.
            int maxSumOfScanPointInGroup = GetMaxSumOfScanPointInGroup(sortedModules, physicalDataGroupCount, out eachGroupTotalPointInTable, out eachSubGroupContainPointArrayList);

            ModuleCascadePretreat(sortedModules, logicalTotalDataGroupCount_PhysicalMode);

            List<List<List<int[]>>> pointTableArrayListListList = CalculatePointInTable(sortedModules, maxScanMode, maxSumOfScanPointInGroup, logicalTotalDataGroupCount_PhysicalMode, eachGroupTotalPointInTable, eachSubGroupContainPointArrayList);

            // Flattening order is scan row, then slot, then group, so consecutive values hold the
            // same slot for every group. Example: 8 scan rows, 128 slots and 4 groups give 4096
            // values, which become 16384 bytes.
            int[] zs = new int[maxScanMode * maxSumOfScanPointInGroup * logicalTotalDataGroupCount_PhysicalMode];
            int index = 0;

            for (int m = 0; m < maxScanMode; m++)
            {
                for (int i = 0; i < maxSumOfScanPointInGroup; i++)
                {
                    for (int j = 0; j < logicalTotalDataGroupCount_PhysicalMode; j++)
                    {
                        // A slot is written as the filler if either coordinate still holds it.
                        if (pointTableArrayListListList[j][m][i][0] == PumpDataFlag || pointTableArrayListListList[j][m][i][1] == PumpDataFlag)
                        {
                            zs[index] = PumpDataFlag;
                            index++;
                        }
                        else
                        {
                            // Encodes the point as a row-major cabinet pixel index: with Width
                            // 256, x = 3 and y = 2 give 2 * 256 + 3 = 515.
                            zs[index] = (pointTableArrayListListList[j][m][i][1] * cabinetConstructionInfo.Width) + pointTableArrayListListList[j][m][i][0];
                            index++;
                        }
                    }
                }
            }

            return GetPointTableFromSZ(cabinetConstructionInfo.IsLargePayLoad, zs);
        }
    }
}
