using WealthLab;

// buys when the fast moving average of the close is above the slow one, sells when it falls below
public class MACross : WealthScript
{
    StrategyParameter fast;
    StrategyParameter slow;

    public MACross()
    {
        fast = CreateParameter("Fast", 5, 3, 9, 2);
        slow = CreateParameter("Slow", 20, 10, 30, 5);
    }

    /// <summary>
    /// The period is truncated to an int. The call needs bar &gt;= period - 1, or Close is read at
    /// a negative index. For example, bar 20 with period 20 sums closes 1 to 20.
    /// </summary>
    double Average(int bar, double period)
    {
        double sum = 0;
        for (int i = bar - (int)period + 1; i <= bar; i++)
            sum += Bars.Close[i];
        return sum / (int)period;
    }

    protected override void Execute()
    {
        // Starting at the slow period gives both averages enough bars, since fast tops out at 9
        // and slow starts at 10.
        for (int bar = (int)slow.Value; bar < Bars.Count; bar++)
        {
            bool above = Average(bar, fast.Value) > Average(bar, slow.Value);
            if (IsLastPositionActive)
            {
                if (!above)
                    SellAtMarket(bar + 1, LastPosition, "Cross down");
            }
            else if (above)
                BuyAtMarket(bar + 1, "Cross up");
        }
    }
}
