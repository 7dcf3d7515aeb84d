/*
 * Enumerates display modes, with FullScreen first, numbered 0 through 5 in declared order.
 */
namespace Microsoft.RemoteDesktop
{
    public enum RdpResolution
    {
        FullScreen,
        /// <summary>
        /// The explicit 1 equals its implicit value, so the numbering is unchanged.
        /// </summary>
        SixFortyByFourEighty = 1,
        EightHundredBySixHundred,
        TenTwentyFourBySevenSixtyEight,
        TwelveEightyByTenTwentyFour,
        SixteenHunderedByTwelveHundred
    }
}
