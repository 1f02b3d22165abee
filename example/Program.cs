// Does the trading platform's part: sets the strategy's parameters, feeds it the bars of a CSV file and prints its fills.
using System.Globalization;
using System.Reflection;
using CALMENO.Strategies.ShortRSIMeanReversionStrategy;
using Tickblaze.Scripts.Api.Attributes;
using Tickblaze.Scripts.Api.Models;

// Takes the CSV path first and Name=value pairs after it. Each pair is set on the strategy before
// Run, and the first rejected pair ends the program with exit code 1. The invariant culture keeps
// '.' decimals when parsing and printing.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var strategy = new ShortRSIMeanReversionStrategy();
foreach (var setting in args.Skip(1))
{
    var pair = setting.Split('=', 2);
    var property = strategy.GetType().GetProperty(pair[0]);
    var range = property?.GetCustomAttribute<NumericRangeAttribute>();
    // A pair with no '=' hands null to TryParse and fails. Without a NumericRange attribute, the
    // comparisons against null are false, so any int passes.
    if (property?.GetCustomAttribute<ParameterAttribute>() == null || !int.TryParse(pair.ElementAtOrDefault(1), out var value) || value < range?.Minimum || value > range?.Maximum)
    {
        Console.Error.WriteLine($"{setting}: no parameter, or out of its range");
        return 1;
    }
    property.SetValue(strategy, value);
}
// Column 0 is parsed as the date and column 1 as the close; any later columns are ignored, and a
// header line would make Parse throw.
strategy.Run(File.ReadLines(args[0]).Select(line => line.Split(',')).Select(fields => new Bar(DateTime.Parse(fields[0]), double.Parse(fields[1]))));
Console.WriteLine(strategy.Name);
foreach (var fill in strategy.Fills)
{
    Console.WriteLine($"{fill.Time:yyyy-MM-dd} {fill.Action} {fill.Quantity} @ {fill.Price} {fill.Comment}");
}
return 0;
