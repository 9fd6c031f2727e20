namespace DORRAVEL.Comms
{
    public enum CommsProtocol
    {
        /// <summary>
        /// The wire protocol used to talk to the hearing aid.
        /// </summary>
        Sda,

        I2C
    }
}
