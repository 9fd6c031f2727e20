/*
 * Names the two programmer cable kinds, Blue and Red.
 */
namespace DORRAVEL.Comms
{
    public enum ProgrammerCable
    {
        Blue,

        Red
    }
}
