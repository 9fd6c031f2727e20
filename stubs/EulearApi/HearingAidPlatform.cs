// Stand-in for the Eulear API, which can't be had here: only what DORRAVEL.Comms calls.
namespace DynamicHearing.Eulear.EulearApi
{
    /// <summary>
    /// The hearing aid platforms that the Eulear API talks to.
    /// </summary>
    public enum HearingAidPlatform
    {
        Ezairo,
        Wolverine,
        Voyageur
    }
}
