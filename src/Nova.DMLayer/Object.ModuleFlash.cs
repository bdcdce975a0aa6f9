/*
 * Describes a cabinet's light-point topology as plain data: ModuleFlashInfo holds the grid size,
 * the TopOInfoValidL and TopOInfoValidH bytes, and an array of FlashMessageInfo entries.
 */
namespace Nova.DMLayer.Object.ModuleFlash
{
    /// <summary>
    /// The light-point (module flash) topology of a cabinet.
    /// </summary>
    public class ModuleFlashInfo
    {
        /// <summary>
        /// Null until set; each entry gives one flash's bus, position, size and group.
        /// </summary>
        public FlashMessageInfo[] FlashMessages { get; set; }
        public byte TopOInfoValidL { get; set; }
        public byte TopOInfoValidH { get; set; }
        public byte FlashRows { get; set; }
        public byte FlashCols { get; set; }
    }

    public class FlashMessageInfo
    {
        public bool FlashExist { get; set; }
        public byte BusIndex { get; set; }
        public byte TotalFlashInBus { get; set; }
        public byte NumOnThisBus { get; set; }
        public int FlashX { get; set; }
        public int FlashY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public byte GroupNum { get; set; }
    }
}
