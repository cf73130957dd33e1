/*
 * Pairs a section's total note count with how many of those notes were hit.
 */
namespace StrikeCore;

public struct
SectionNotesInfo
{
    public int numberOfTotalNotes;
    public int numberOfHitNotes;
}
