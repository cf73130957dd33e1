/*
 * Lists the game modes, with None at -1 ahead of the first real mode.
 */
namespace StrikeCore;

public enum GameMode : int
{
    None = -1,
    Quickplay,
    Practice,
    Versus
}
