// Stands in for the trading platform's script API, with a plain backtest run.
namespace Tickblaze.Scripts.Api.Attributes
{
    public class ParameterAttribute(string name) : Attribute
    {
        public string Name => name;
    }

    public class NumericRangeAttribute(double minimum, double maximum, double step) : Attribute
    {
        public double Minimum => minimum;
        public double Maximum => maximum;
        public double Step => step;
    }
}

namespace Tickblaze.Scripts.Api.Enums
{
    public enum OrderDirection { Long, Short }

    public enum OrderAction { Buy, SellShort }
}

namespace Tickblaze.Scripts.Api.Models
{
    public enum Color { Blue, Cyan }

    public record Bar(DateTime Time, double Close);

    public class BarSeries(IEnumerable<Bar> bars) : List<Bar>(bars)
    {
        public List<double> Close => ConvertAll(bar => bar.Close);
    }

    public class Plot : List<double>
    {
        public Color Color { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class Level
    {
        public double Value { get; set; }
    }
}

namespace Tickblaze.Scripts.Api.Interfaces
{
    public record Position(Enums.OrderDirection Direction, double Quantity);
}

namespace Tickblaze.Scripts.Api.Interfaces.Orders
{
    public record Fill(DateTime Time, Enums.OrderAction Action, double Quantity, double Price, string Comment);
}

namespace Tickblaze.Scripts.Api.Bases
{
    using Tickblaze.Scripts.Api.Enums;
    using Tickblaze.Scripts.Api.Interfaces;
    using Tickblaze.Scripts.Api.Interfaces.Orders;
    using Tickblaze.Scripts.Api.Models;

    public abstract class Indicator
    {
        public bool ShowOnChart { get; set; }
    }

    public abstract class Strategy
    {
        private int _index;

        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Description { get; set; }
        public BarSeries Bars { get; private set; }
        public Position Position { get; private set; }
        public List<Fill> Fills { get; } = new();

        protected virtual void Initialize()
        {
        }

        protected virtual void OnBar(int index)
        {
        }

        public void Run(IEnumerable<Bar> bars)
        {
            Bars = new BarSeries(bars);
            Initialize();
            for (_index = 0; _index < Bars.Count; _index++)
            {
                OnBar(_index);
            }
        }

        protected void ExecuteMarketOrder(OrderAction action, double quantity, string comment = "")
        {
            var bar = Bars[_index];
            Fills.Add(new Fill(bar.Time, action, quantity, bar.Close, comment));
            var held = (Position?.Direction == OrderDirection.Short ? -Position.Quantity : Position?.Quantity ?? 0) + (action == OrderAction.Buy ? quantity : -quantity);
            Position = held == 0 ? null : new Position(held > 0 ? OrderDirection.Long : OrderDirection.Short, Math.Abs(held));
        }

        protected void ClosePosition(string comment = "")
        {
            if (Position != null)
            {
                ExecuteMarketOrder(Position.Direction == OrderDirection.Long ? OrderAction.SellShort : OrderAction.Buy, Position.Quantity, comment);
            }
        }
    }
}
