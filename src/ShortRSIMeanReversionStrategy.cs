/*
 * Runs a short-only RSI mean-reversion strategy on bar closes. Initialize builds two RSI
 * indicators over closing prices, one for entry signals and one for exit signals, and shows both
 * on the chart. On each bar, OnBar opens a short when the entry RSI crosses above the entry level.
 * It closes the short when the exit RSI crosses below the exit level, or otherwise once a bar
 * countdown set by EnterMarket reaches zero.
 */
using Tickblaze.Scripts.Api.Attributes;
using Tickblaze.Scripts.Api.Bases;
using Tickblaze.Scripts.Api.Enums;
using Tickblaze.Scripts.Api.Interfaces;
using Tickblaze.Scripts.Api.Interfaces.Orders;
using Tickblaze.Scripts.Api.Models;
using Tickblaze.Scripts.Indicators;

namespace CALMENO.Strategies.ShortRSIMeanReversionStrategy
{
    public class ShortRSIMeanReversionStrategy : Strategy
    {
        [Parameter("RSI Entry Period"), NumericRange(2, 10, 1)]
        public int RsiEntryPeriod { get; set; } = 3;

        [Parameter("RSI Exit Period"), NumericRange(2, 10, 1)]
        public int RsiExitPeriod { get; set; } = 2;

        [Parameter("RSI Entry Level"), NumericRange(60, 90, 1)]
        public int RsiEntryValue { get; set; } = 90;

        [Parameter("RSI Exit Level"), NumericRange(10, 40, 1)]
        public int RsiExitValue { get; set; } = 30;

        [Parameter("Exit - Number of bars"), NumericRange(0, 20, 1)]
        public int ExitNumberOfBars { get; set; } = 5;

        [Parameter("Position size"), NumericRange(0, 1000, 1)]
        public int PositionSize { get; set; } = 1;

        private RelativeStrengthIndex _rsi_entry;
        private RelativeStrengthIndex _rsi_exit;
        /// <summary>
        /// Bars left before the time exit: set to ExitNumberOfBars on each entry, counted down once
        /// per bar while short, and reset to 0 after an RSI exit.
        /// </summary>
        private int _barsToExit;

        public ShortRSIMeanReversionStrategy()
        {
            Name = "Short RSI Mean Reversion Strategy";
            ShortName = "CALMENO.SRSIMR";
            Description = "A mean reversion strategy based on the Relative Strength Index (RSI) generating a short signal when the RSI rises above the entry level and exiting when it falls below the exit level or after number of the bars.";
        }

        protected override void Initialize()
        {
            _rsi_entry = new RelativeStrengthIndex(Bars.Close, RsiEntryPeriod);
            _rsi_exit = new RelativeStrengthIndex(Bars.Close, RsiExitPeriod);

            _rsi_entry.Result.Color = Color.Blue;
            _rsi_exit.Result.Color = Color.Cyan;

            _rsi_entry.Average.IsVisible = false;
            _rsi_exit.Average.IsVisible = false;

            // Both indicators draw their overbought and oversold lines at the strategy's entry and
            // exit levels, so the chart lines mark the thresholds that OnBar tests.
            _rsi_entry.OverboughtLevel.Value = RsiEntryValue;
            _rsi_entry.OversoldLevel.Value = RsiExitValue;

            _rsi_exit.OverboughtLevel.Value = RsiEntryValue;
            _rsi_exit.OversoldLevel.Value = RsiExitValue;

            _rsi_entry.ShowOnChart = true;
            _rsi_exit.ShowOnChart = true;
        }

        protected override void OnBar(int index)
        {
            // The crossing tests need the previous bar's value, so bar 0 is skipped.
            if (index == 0) return;

            var rsiEntryArray = new[] { _rsi_entry.Result[index], _rsi_entry.Result[index - 1] };
            var rsiExitArray = new[] { _rsi_exit.Result[index], _rsi_exit.Result[index - 1] };

            // The countdown runs before the signal checks, so with 5 exit bars an entry on bar k
            // reaches 0 on bar k+5, where the time exit fires unless an RSI signal wins.
            if (Position?.Direction == OrderDirection.Short && _barsToExit > 0)
            {
                _barsToExit--;
            }

            // Entry takes precedence: a cross up through the entry level, e.g. 88 then 91 with
            // level 90, goes to EnterMarket even while already short, and no exit branch runs on
            // that bar.
            if (rsiEntryArray[1] <= RsiEntryValue && RsiEntryValue < rsiEntryArray[0])
            {
                EnterMarket(OrderDirection.Short, "Short RSI Mean Reversion");
            }
            else if (rsiExitArray[1] >= RsiExitValue && RsiExitValue > rsiExitArray[0])
            {
                // A cross below the exit level closes an open short; with no short open, the
                // signal does nothing.
                if (Position?.Direction == OrderDirection.Short)
                {
                    ClosePosition("Exit RSI Mean Reversion");
                    _barsToExit = 0;
                }
            }
            else if (Position?.Direction == OrderDirection.Short && _barsToExit == 0)
            {
                ClosePosition("Exit RSI Mean Reversion Bars");
            }
        }

        private void EnterMarket(OrderDirection direction, string comment = "")
        {
            // A repeat entry while already short is ignored and leaves the countdown unchanged.
            if (Position?.Direction == direction) return;

            _barsToExit = ExitNumberOfBars;

            var side = direction == OrderDirection.Long ? OrderAction.Buy : OrderAction.SellShort;

            ExecuteMarketOrder(side, PositionSize, comment: comment);
        }
    }
}
