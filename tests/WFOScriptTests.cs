/*
 * Checks that WFOScript's order methods act only on bars from firstBarToTrade to lastBarToTrade,
 * both included, and supplies the bar maker the walk-forward tests share.
 */
using System;
using System.Linq;
using RenbeVel.WalkForwardOptimization;
using WealthLab;
using Xunit;

public class WFOScriptTests
{
    class EveryBar : WFOScript
    {
        protected override void Execute()
        {
            for (int bar = 0; bar < Bars.Count; bar++)
                BuyAtMarketWFO(bar);
        }
    }

    /// <summary>
    /// Each bar's high and low lie 1 above and 1 below its open, and its close lies 0.5 above it;
    /// bars are one day apart.
    /// </summary>
    internal static Bars MakeBars(params double[] opens)
    {
        Bars bars = new Bars("TEST", BarScale.Daily, 0);
        for (int i = 0; i < opens.Length; i++)
            bars.Add(new DateTime(2020, 1, 1).AddDays(i), opens[i], opens[i] + 1, opens[i] - 1, opens[i] + 0.5, 1000);
        return bars;
    }

    [Fact]
    public void TradesOnlyInsideItsBarRange()
    {
        EveryBar script = new EveryBar { firstBarToTrade = 5, lastBarToTrade = 10 };
        TradingSystemExecutor tse = new TradingSystemExecutor { PosSize = new PositionSize() };
        tse.Execute(script, MakeBars(Enumerable.Range(0, 20).Select(i => 100.0 + i).ToArray()));

        // Six entries, on bars 5 through 10: both ends of the range trade.
        Assert.Equal(Enumerable.Range(5, 6), tse.Performance.Results.Positions.Select(p => p.EntryBar));
    }
}
