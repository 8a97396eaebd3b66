/*
 * Chooses whether the docked console is placed at the top or at the bottom.
 */
namespace SRDebugger
{
    public enum ConsoleAlignment
    {
        Top,
        Bottom
    }
}
