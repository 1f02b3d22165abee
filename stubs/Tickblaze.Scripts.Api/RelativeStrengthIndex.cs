// Stands in for the trading platform's script API: its RSI indicator, computed for real.
using Tickblaze.Scripts.Api.Bases;
using Tickblaze.Scripts.Api.Models;

namespace Tickblaze.Scripts.Indicators
{
    public class RelativeStrengthIndex : Indicator
    {
        public Plot Result { get; } = new();
        public Plot Average { get; } = new();
        public Level OverboughtLevel { get; } = new();
        public Level OversoldLevel { get; } = new();

        public RelativeStrengthIndex(IReadOnlyList<double> source, int period)
        {
            double gain = 0, loss = 0;
            for (var index = 0; index < source.Count; index++)
            {
                var count = Math.Min(index, period);
                if (count > 0)
                {
                    var change = source[index] - source[index - 1];
                    gain = (gain * (count - 1) + Math.Max(change, 0)) / count;
                    loss = (loss * (count - 1) + Math.Max(-change, 0)) / count;
                }
                Result.Add(index < period ? double.NaN : loss == 0 ? 100 : 100 - 100 / (1 + gain / loss));
            }
        }
    }
}
