using System;

namespace StrikeCore;

/// <summary>
/// Note modifiers a profile can combine. Unknown is the empty set; None means "no modifier" and
/// never shares the value with another flag.
/// </summary>
[Flags]
public enum Modifier
{
    Unknown = 0,
    None = 1 << 0,
    AllStrums = 1 << 1,
    AllHOPOs = 1 << 2,
    AllTaps = 1 << 3,
    AllOpens = 1 << 4,
    HOPOsToTaps = 1 << 5,
    StrumlessHopos = 1 << 6,
    NoFretGhosting = 1 << 7,
    MirrorMode = 1 << 8,
    Shuffle = 1 << 9,
    AutoStrum = 1 << 10,
    DoubleNotes = 1 << 11,
    PrecisionMode = 1 << 12,
    DrunkMode = 1 << 13,
    LightsOut = 1 << 14,
    ModFull = 1 << 15,
    ModLite = 1 << 16,
    ModPrep = 1 << 17,
    BrutalMode = 1 << 18,
    DroplessSustains = 1 << 19
}
