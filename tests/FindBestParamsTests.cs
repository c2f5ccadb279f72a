/*
 * Checks RunInfo.FindBestParams and MetricResult on hand-built runs: each metric must pick its
 * expected parameter value, and equal keys must keep their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeVel.WalkForwardOptimization;
using WealthLab;
using Xunit;

public class FindBestParamsTests
{
    static ParmInfo Run(double parm, double apr, double netProfit, double perBar, params double[] profits)
    {
        // Each position is long, with entry price 0 and one share, so its net profit is just the
        // given exit price.
        List<Position> positions = profits.Select(x => new Position { Shares = 1, ExitPrice = x }).ToList();
        return new ParmInfo(new List<double> { parm }, new SysInfo(apr, netProfit, perBar, positions, new List<Alert>()));
    }

    static RunInfo Runs(params ParmInfo[] runs)
    {
        RunInfo ri = new RunInfo();
        ri.results.AddRange(runs);
        return ri;
    }

    [Fact]
    public void PicksTheBestRunByEachMetric()
    {
        // Each metric picks a different run. Drawdown picks the smallest value, 1, and every other
        // metric picks the largest. APR, Net Profit and Profit per Bar come from the SysInfo
        // numbers, not from the positions.
        RunInfo ri = Runs(
            Run(1, 30, 10, 0.5, 10, -5, 5),         // average 3.3, profit factor 3, 2 of 3 winning, drawdown 5
            Run(2, 10, 20, 0.2, 40, -20),           // average 10, profit factor 2, 1 of 2 winning, drawdown 20
            Run(3, 20, 15, 0.9, -1, 4, -1, 4, 9));  // average 3, profit factor 8.5, 3 of 5 winning, drawdown 1

        Assert.Equal(1, ri.FindBestParams("APR")[0]);
        Assert.Equal(2, ri.FindBestParams("Average Profit")[0]);
        Assert.Equal(3, ri.FindBestParams("Drawdown")[0]);
        Assert.Equal(2, ri.FindBestParams("Net Profit")[0]);
        Assert.Equal(3, ri.FindBestParams("Profit per Bar")[0]);
        Assert.Equal(3, ri.FindBestParams("Profit Factor")[0]);
        Assert.Equal(1, ri.FindBestParams("Winning Percentage")[0]);
    }

    [Fact]
    public void EqualKeysKeepTheirOrderUpToTen()
    {
        MetricResult mr = new MetricResult();
        for (int i = 0; i < 11; i++)
            mr.Add(5, Run(i, 0, 0, 0));

        // Eleven runs share key 5, and only the first ten, 0 to 9, are kept, in insertion order.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => (double)i), mr.Values.Select(p => p.parmValues[0]));
    }

    [Fact]
    public void ProfitFactorWithNoLosingPositionIsTheHighest()
    {
        // Run 2 has no losing position, so its profit factor beats run 1's 50 to 1.
        Assert.Equal(2, Runs(Run(1, 0, 0, 0, 50, -1), Run(2, 0, 0, 0, 1)).FindBestParams("Profit Factor")[0]);
    }

    [Fact]
    public void WinningPercentageLeavesOutARunWithNoPositions()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => Runs(Run(1, 0, 0, 0)).FindBestParams("Winning Percentage"));
    }
}
