// Stand-in for Wealth-Lab Pro's positions, order types and alerts. Not the real API.
namespace WealthLab
{
    public enum PositionType { Long, Short }

    public enum OrderType { Market, Limit, Stop, Close }

    public class Position
    {
        public PositionType PositionType;
        public double Shares;
        public int EntryBar;
        public double EntryPrice;
        public OrderType EntryOrderType;
        public string EntrySignal;
        public bool Active = true;
        public int ExitBar;
        public double ExitPrice; // the last close while the position is active
        public OrderType ExitOrderType;
        public string ExitSignal;

        public double NetProfit
        {
            get { return (ExitPrice - EntryPrice) * Shares * (PositionType == PositionType.Long ? 1 : -1); }
        }
    }

    // an order for the bar after the last one
    public class Alert
    {
        public int Bar;
        public string Action; // Buy, Short, Sell or Cover
        public OrderType OrderType;
        public double Price;
        public string SignalName;
    }
}
