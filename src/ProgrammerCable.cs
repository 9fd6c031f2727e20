namespace DORRAVEL.Comms
{
    public enum ProgrammerCable
    {
        /// <summary>
        /// Identifies the kind of programming cable.
        /// </summary>
        Blue,

        Red
    }
}
