// Stand-in for Wealth-Lab Pro's backtester: runs a strategy on bars and sums up its positions. Not the real API.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    public class PositionSize
    {
        public double Shares = 100;
    }

    public class SystemResults
    {
        public IList<Position> Positions;
        public IList<Alert> Alerts;
        public double NetProfit;
        public double APR;
        public double ProfitPerBar;
    }

    public class Performance
    {
        public SystemResults Results;
    }

    public class TradingSystemExecutor
    {
        const double StartingCapital = 100000;

        public PositionSize PosSize;
        public Performance Performance = new Performance();

        public void Execute(WealthScript script, Bars bars)
        {
            script.Run(bars, PosSize);
            SystemResults r = new SystemResults { Positions = script.positions, Alerts = script.Alerts };
            int barsHeld = 0;
            foreach (Position p in r.Positions)
            {
                if (p.Active)
                    p.ExitPrice = bars.Close[bars.Count - 1];
                r.NetProfit += p.NetProfit;
                barsHeld += (p.Active ? bars.Count - 1 : p.ExitBar) - p.EntryBar + 1;
            }
            r.ProfitPerBar = barsHeld > 0 ? r.NetProfit / barsHeld : 0;
            double years = (bars.Date[bars.Count - 1] - bars.Date[0]).TotalDays / 365.25;
            r.APR = years > 0 ? 100 * (Math.Pow(1 + r.NetProfit / StartingCapital, 1 / years) - 1) : 0;
            Performance.Results = r;
        }
    }
}
