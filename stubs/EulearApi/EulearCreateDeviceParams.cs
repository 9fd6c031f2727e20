// Stand-in for the Eulear API, which can't be had here: only what DORRAVEL.Comms calls.
namespace DynamicHearing.Eulear.EulearApi
{
    /// <summary>
    /// The parameters with which the Eulear API opens a hearing aid device.
    /// </summary>
    public class EulearCreateDeviceParams
    {
        public int CommsUnlockKey { get; set; }

        public Connection Connection { get; set; }

        public HearingAidPlatform HearingAidPlatform { get; set; }
    }
}
