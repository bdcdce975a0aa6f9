namespace Nova.DMLayer.Common
{
    /// <summary>
    /// Driver chip types. A module's DriverChipType holds one of these values, or the number of a
    /// chip that has no name here.
    /// </summary>
    public enum ModuleChipType
    {
        Chip_MY9758 = 1,
        Chip_ICND2016 = 283,
        Chip_ICND2060,
        Chip_ICND2012,
        Chip_ICND2055,
        Chip_ICN2065,
        Chip_MYtac,
        Chip_KK9683A
    }

    public enum ModuleScreenDriverType
    {
        FourthGeneration,
        SerialRGB
    }

    public enum ModuleDataDirectionType
    {
        LeftToRight,
        BottomLeft2TopRight,
        TopRight2BottomLeft
    }

    public enum ModuleDecodeType
    {
        ICD2012A = 1
    }

    /// <summary>
    /// The value is the byte the card's OE polarity register takes.
    /// </summary>
    public enum ModuleOEPolarityType
    {
        High = 0,
        Low = 1
    }

    /// <summary>
    /// The value is the number of bits per gray level.
    /// </summary>
    public enum SourceBitDepth
    {
        GrayDepth8 = 8
    }
}
