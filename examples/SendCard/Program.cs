/*
 * Loads a receiver card's parameters from JSON and places the card, a ChipStandIn plug-in and a
 * ReceiverCardStandIn link in the shared singletons. It then sends the whole parameter set once
 * and prints what arrived. The card and accessor must be set before SendScanBord runs, because the
 * commands work on the card held by CommonConstValue.
 */
using System;
using System.IO;
using System.Linq;
using ChipCommon;
using Newtonsoft.Json;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ProtocalLibComomon;
using ScanBoardAccessor;
using ScanBoardAccessor.CommonMode;
using ScanBoardAccessor.Opration;
using SI.ControllerMode;
using SI.ControllerMode.Equipment;

// Sends a card's whole parameter set, loaded from a JSON file, to the receiver-card stand-in.
string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "card.json");
ReceiverCard card = JsonConvert.DeserializeObject<ReceiverCard>(File.ReadAllText(path));
card.ChipList.Add(new ChipStandIn());
CommonConstValue.Instance.ReceiverCardInstance = card;

ReceiverCardStandIn receiverCard = new ReceiverCardStandIn();
SendScanBoardParameters.Instance.Accessor = receiverCard;
SelectedEquipmentManager equipment = NormalSingleton<SelectedEquipmentManager>.Instance;
// Network mode sends everything as one bin package rather than package by package, as the enum's
// description puts it.
equipment.SelectedEquipmentConnectionMode = EquipmentConnectionMode.Network;
equipment.SelectedEquipmentList.Add(new ControllerEquipment() { Id = 1, IpAddress = "localhost" });

IParamCommand command = new ProtocolLibV3Command();
PackageResult result = command.SendScanBord();

Console.WriteLine($"Result: {result}");
Console.WriteLine($"Packages received: {receiverCard.Received.Count}");
Console.WriteLine("Display block at 0x02000000:");
byte[] displayBlock = receiverCard.Read(ScanBoardOperate.DisplayParamAddress, 512);
// 512 bytes in rows of 32 gives 16 rows, labelled 000 to 1E0 in hex.
for (int i = 0; i < displayBlock.Length; i += 32)
{
    Console.WriteLine($"  {i:X3}: {BitConverter.ToString(displayBlock, i, 32).Replace('-', ' ')}");
}
// Only the last package sent to the point-table address counts; when none went there, the ?. and
// ?? give 0.
int pointTableLength = receiverCard.Received.LastOrDefault(p => p.ScanboardAddr == ScanBoardOperate.PointTableAddress)?.DataThree.Length ?? 0;
Console.WriteLine($"Point table at 0x03000000: {pointTableLength} bytes");
