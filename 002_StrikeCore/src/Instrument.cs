/*
 * Lists the instrument parts, each stored as a signed byte, with None at -1.
 */
namespace StrikeCore;

public enum Instrument : sbyte
{
    None = -1,
    Guitar,
    Bass,
    Rhythm,
    GuitarCoop,
    GHLGuitar,
    GHLBass,
    Drums,
    Keys,
    Band,
    ProDrums,
    GHLRhythm,
    GHLGuitarCoop
}
