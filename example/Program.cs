// Does the host's part: loads daily bars from a CSV file, runs a script that walk-forward optimizes the named
// strategy on them, and prints the positions, the alerts and the net profit.
// Usage: Example.exe strategy bars.csv metric
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using RenbeVel.WalkForwardOptimization;
using WealthLab;

class WalkForwardScript : WealthScript
{
    public string Strategy;
    public string Metric;

    protected override void Execute()
    {
        // Window lengths are in bars: 20 lead, 40 optimization, 15 trading. False leaves positions
        // open across a window's end; true would close them there.
        WalkForward.Optimize(this, Strategy, 20, 40, 15, Metric, new PositionSize(), false);
    }
}

static class Program
{
    static void Main(string[] args)
    {
        Bars bars = new Bars(Path.GetFileNameWithoutExtension(args[1]), BarScale.Daily, 1);
        // The first line is taken as a header. Each row is a date, then open, high, low, close and
        // volume. Parsing uses the invariant culture, so the decimal point is '.' whatever the
        // locale. Columns after volume are ignored. A blank or short row throws.
        foreach (string line in File.ReadAllLines(args[1]).Skip(1))
        {
            string[] f = line.Split(',');
            double[] v = f.Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            bars.Add(DateTime.Parse(f[0], CultureInfo.InvariantCulture), v[0], v[1], v[2], v[3], v[4]);
        }

        TradingSystemExecutor tse = new TradingSystemExecutor { PosSize = new PositionSize() };
        // The metric is one of the names FindBestParams takes, such as "Net Profit" or "APR".
        tse.Execute(new WalkForwardScript { Strategy = args[0], Metric = args[2] }, bars);

        foreach (Position p in tse.Performance.Results.Positions)
            Console.WriteLine("{0} bar {1} at {2:F2} \"{3}\", exit {4} {5:F2} \"{6}\", net profit {7:F2}", p.PositionType,
                p.EntryBar, p.EntryPrice, p.EntrySignal, p.Active ? "open, last close" : "bar " + p.ExitBar, p.ExitPrice, p.ExitSignal, p.NetProfit);
        foreach (Alert a in tse.Performance.Results.Alerts)
            Console.WriteLine("Alert: {0} at {1} {2:F2} on bar {3} \"{4}\"", a.Action, a.OrderType, a.Price, a.Bar, a.SignalName);
        Console.WriteLine("Net profit: {0:F2}", tse.Performance.Results.NetProfit);
    }
}
