/*
 * Lists the controller kinds, each stored as a single byte.
 */
namespace StrikeCore;

public enum ControllerType : byte
{
    Guitar,
    GHLGuitar,
    Drums,
    FiveLaneDrums
}
