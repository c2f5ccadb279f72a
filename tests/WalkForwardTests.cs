/*
 * Runs a walk-forward optimization end to end. Flip, whose one parameter picks long or short, is
 * written to disk, found by name and optimized window by window on bars that rise and then fall.
 */
using System;
using System.IO;
using System.Linq;
using RenbeVel.WalkForwardOptimization;
using WealthLab;
using Xunit;

public class WalkForwardTests
{
    // holds each position 4 bars, long when Buy is 1, else short
    const string Strategy = @"using WealthLab;
public class Flip : WealthScript
{
    StrategyParameter buy;
    public Flip() { buy = CreateParameter(""Buy"", 1, 0, 1, 1); }
    protected override void Execute()
    {
        for (int bar = 1; bar < Bars.Count; bar++)
        {
            if (IsLastPositionActive)
            {
                if (bar + 1 - LastPosition.EntryBar < 4) continue;
                ExitAtMarket(bar + 1, LastPosition, ""Time"");
            }
            if (buy.Value == 1) BuyAtMarket(bar + 1, ""B""); else ShortAtMarket(bar + 1, ""S"");
        }
    }
}";

    class Caller : WealthScript
    {
        public bool ExitOnLastBar;

        protected override void Execute()
        {
            WalkForward.Optimize(this, "Flip", 0, 10, 8, "Net Profit", new PositionSize(), ExitOnLastBar);
        }
    }

    // 40 bars rising to bar 20, then falling; trade windows 12-19, 20-27, 28-35 and 36-39
    static SystemResults Run(bool exitOnLastBar)
    {
        string root = Path.Combine(Path.GetTempPath(), "wfo-tests");
        string dir = Path.Combine(root, "Fidelity Investments", "WealthLabPro", "1.0.0.0", "Data", "Strategies");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Flip.cs"), Strategy);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);

        TradingSystemExecutor tse = new TradingSystemExecutor { PosSize = new PositionSize() };
        tse.Execute(new Caller { ExitOnLastBar = exitOnLastBar },
            WFOScriptTests.MakeBars(Enumerable.Range(0, 40).Select(i => i <= 20 ? 100.0 + i : 140.0 - i).ToArray()));
        return tse.Performance.Results;
    }

    [Fact]
    public void ReplaysEachWindowsTradesWithTheParametersChosenInSample()
    {
        SystemResults r = Run(false);

        // The first two windows trade long with Buy 1 and the last two trade short with Buy 0, as
        // prices turn at bar 20; the chosen value is prefixed to each signal name.
        Assert.Equal(new[] { 12, 16, 20, 24, 28, 32, 36 }, r.Positions.Select(p => p.EntryBar));
        Assert.Equal(new[] { "WFO Params: 1 B", "WFO Params: 1 B", "WFO Params: 1 B", "WFO Params: 1 B",
            "WFO Params: 0 S", "WFO Params: 0 S", "WFO Params: 0 S" }, r.Positions.Select(p => p.EntrySignal));
        // The position entered on 16 exits 4 bars later on 20, the next window's first bar, so
        // without exitOnLastBar positions run across window ends.
        Assert.Equal(20, r.Positions[1].ExitBar);
    }

    [Fact]
    public void ExitOnLastBarClosesPositionsAtTheWindowsEnd()
    {
        SystemResults r = Run(true);

        // With exitOnLastBar, each window's open position is closed on its last bar, 19, 27 and
        // 35, and the final window, 36-39, gets no such exit.
        Assert.Equal(new[] { 19, 27, 35 }, r.Positions.Where(p => p.ExitSignal == "WFO: End Trade Period").Select(p => p.ExitBar));
    }

    [Fact]
    public void LastTradeWindowEndsAtTheLastBar()
    {
        SystemResults r = Run(false);

        Alert a = Assert.Single(r.Alerts);
        Assert.Equal("Cover", a.Action);
        // The short entered on 36 reaches its 4-bar exit on bar 40, one past the last bar, and
        // that exit becomes the only alert, a Cover.
        Assert.Equal(40, a.Bar);
    }
}
