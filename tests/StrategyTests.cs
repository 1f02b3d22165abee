/*
 * Feeds the strategy hand-made closes, one bar per day from DateTime.MinValue, and compares its
 * fills as text lines. Every case expects a short entry at bar 4 and one cover, on bar 5, 6 or 7
 * depending on the closes and ExitNumberOfBars.
 */
using Tickblaze.Scripts.Api.Models;
using Xunit;

namespace CALMENO.Strategies.ShortRSIMeanReversionStrategy.Tests
{
    public class StrategyTests
    {
        private static string[] Run(ShortRSIMeanReversionStrategy strategy, params double[] closes)
        {
            strategy.Run(closes.Select((close, index) => new Bar(DateTime.MinValue.AddDays(index), close)));
            // DayOfYear - 1 gives back the bar index, which holds for up to 365 bars because year
            // 1 has no 29 February.
            return strategy.Fills.Select(fill => $"{fill.Time.DayOfYear - 1} {fill.Action} {fill.Quantity} @ {fill.Price} {fill.Comment}").ToArray();
        }

        [Fact]
        public void EntersShortOnCrossAboveAndCoversOnExitCrossBelow()
        {
            // Fills are priced at the close of the bar that placed the order, so the short fills
            // at 21 and the cover at 5.
            Assert.Equal(new[] { "4 SellShort 2 @ 21 Short RSI Mean Reversion", "5 Buy 2 @ 5 Exit RSI Mean Reversion" }, Run(new ShortRSIMeanReversionStrategy { PositionSize = 2 }, 10, 9, 10, 9, 21, 5));
        }

        [Theory]
        [InlineData(2, "6 Buy 1 @ 23 Exit RSI Mean Reversion Bars")]
        [InlineData(0, "5 Buy 1 @ 22 Exit RSI Mean Reversion Bars")]
        public void CoversAfterExitNumberOfBarsWithoutCross(int bars, string cover)
        {
            Assert.Equal(new[] { "4 SellShort 1 @ 21 Short RSI Mean Reversion", cover }, Run(new ShortRSIMeanReversionStrategy { ExitNumberOfBars = bars }, 10, 9, 10, 9, 21, 22, 23));
        }

        [Fact]
        public void EntryCrossWhileShortKeepsPositionAndBarCount()
        {
            Assert.Equal(new[] { "4 SellShort 1 @ 21 Short RSI Mean Reversion", "7 Buy 1 @ 31 Exit RSI Mean Reversion Bars" }, Run(new ShortRSIMeanReversionStrategy { ExitNumberOfBars = 3 }, 10, 9, 10, 9, 21, 20, 30, 31));
        }
    }
}
