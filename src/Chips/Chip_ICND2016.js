// Chip script of the ICND2016 driver chip (chip type 283): its base properties, its X-bit
// settings, and its DCLK, latch and GCLK RAM contents as hex text, 8 hex digits a word.
function getBaseProp() {
    return JSON.stringify({
        ChipFunction: 1,
        RegCfgMode: 7,
        CfgRegNum: 3,
        LacthEndMode: 1,
        LatchCountMode: 2,
        DrivedDclkMode: 1,
        DrivedDclkModeContinuation: 0
    });
}

function getXBitData() {
    return JSON.stringify({
        xbitWidth: 0,
        xBitMode: 0,
        xBitEn: 0,
        xbitTwinkleOpti: 0,
        xBitHighValidEn: 0,
        XBitGrayDepth: 14,
        IsUseDefaultGrayDepth: false,
        DefaultGrayDepth: 14
    });
}

function getDclkRam() {
    return "0102030405060708";
}

function getLatchRAM() {
    return "1112131415161718";
}

function getGclkRAM() {
    return "2122232425262728";
}
