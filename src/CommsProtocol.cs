/*
 * The two link protocols, SDA and I2C, that a transport can use.
 */
namespace DORRAVEL.Comms
{
    public enum CommsProtocol
    {
        Sda,

        I2C
    }
}
