namespace DORRAVEL.Comms
{
    public enum EzairoI2cPortKind
    {
        /// <summary>
        /// The values are the port numbers on the EZAIRO I2C bus.
        /// </summary>
        DynamicHearingFramework = 0x01,
        NordicBti = 0x0A,
        EzairoDebug = 0x60
    }
}
