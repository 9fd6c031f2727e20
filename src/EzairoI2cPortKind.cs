/*
 * Names the I2C ports on an Ezairo device that a transport can target.
 */
namespace DORRAVEL.Comms
{
    public enum EzairoI2cPortKind
    {
        DynamicHearingFramework = 0x01,
        NordicBti = 0x0A,
        EzairoDebug = 0x60
    }
}
