/*
 * Lists the chart difficulties, easiest first, each stored as a signed byte.
 */
namespace StrikeCore;

public enum Difficulty : sbyte
{
    Easy,
    Medium,
    Hard,
    Expert
}
