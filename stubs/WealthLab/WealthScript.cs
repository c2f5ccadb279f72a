// Stand-in for Wealth-Lab Pro's WealthScript, the base class of a strategy, with plain fills. Not the real API.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    public class WealthScript
    {
        public Bars Bars;
        public IList<Alert> Alerts = new List<Alert>();
        public IList<StrategyParameter> Parameters = new List<StrategyParameter>();
        internal List<Position> positions = new List<Position>();
        double shares;

        protected virtual void Execute()
        {
        }

        internal void Run(Bars bars, PositionSize size)
        {
            Bars = bars;
            shares = size.Shares;
            positions = new List<Position>();
            Alerts = new List<Alert>();
            Execute();
        }

        protected StrategyParameter CreateParameter(string name, double value, double start, double stop, double step)
        {
            StrategyParameter p = new StrategyParameter(name, value, start, stop, step);
            Parameters.Add(p);
            return p;
        }

        public Position LastPosition
        {
            get { return positions.Count > 0 ? positions[positions.Count - 1] : null; }
        }

        public bool IsLastPositionActive
        {
            get { return LastPosition != null && LastPosition.Active; }
        }

        /// <summary>
        /// Prints to the console here; Wealth-Lab shows this text in its status bar instead.
        /// </summary>
        public void PrintStatusBar(string text)
        {
            Console.WriteLine(text);
        }

        public Position BuyAtMarket(int bar, string signalName = "") { return Enter(bar, PositionType.Long, OrderType.Market, 0, signalName); }
        public Position BuyAtClose(int bar, string signalName = "") { return Enter(bar, PositionType.Long, OrderType.Close, 0, signalName); }
        public Position BuyAtLimit(int bar, double price, string signalName = "") { return Enter(bar, PositionType.Long, OrderType.Limit, price, signalName); }
        public Position BuyAtStop(int bar, double price, string signalName = "") { return Enter(bar, PositionType.Long, OrderType.Stop, price, signalName); }
        public Position ShortAtMarket(int bar, string signalName = "") { return Enter(bar, PositionType.Short, OrderType.Market, 0, signalName); }
        public Position ShortAtClose(int bar, string signalName = "") { return Enter(bar, PositionType.Short, OrderType.Close, 0, signalName); }
        public Position ShortAtLimit(int bar, double price, string signalName = "") { return Enter(bar, PositionType.Short, OrderType.Limit, price, signalName); }
        public Position ShortAtStop(int bar, double price, string signalName = "") { return Enter(bar, PositionType.Short, OrderType.Stop, price, signalName); }

        public bool ExitAtMarket(int bar, Position p, string signalName = "") { return Exit(bar, p, OrderType.Market, 0, signalName); }
        public bool ExitAtClose(int bar, Position p, string signalName = "") { return Exit(bar, p, OrderType.Close, 0, signalName); }
        public bool ExitAtLimit(int bar, Position p, double price, string signalName = "") { return Exit(bar, p, OrderType.Limit, price, signalName); }
        public bool ExitAtStop(int bar, Position p, double price, string signalName = "") { return Exit(bar, p, OrderType.Stop, price, signalName); }
        public bool SellAtMarket(int bar, Position p, string signalName = "") { return ExitAtMarket(bar, p, signalName); }
        public bool SellAtClose(int bar, Position p, string signalName = "") { return ExitAtClose(bar, p, signalName); }
        public bool SellAtLimit(int bar, Position p, double price, string signalName = "") { return ExitAtLimit(bar, p, price, signalName); }
        public bool SellAtStop(int bar, Position p, double price, string signalName = "") { return ExitAtStop(bar, p, price, signalName); }
        public bool CoverAtMarket(int bar, Position p, string signalName = "") { return ExitAtMarket(bar, p, signalName); }
        public bool CoverAtClose(int bar, Position p, string signalName = "") { return ExitAtClose(bar, p, signalName); }
        public bool CoverAtLimit(int bar, Position p, double price, string signalName = "") { return ExitAtLimit(bar, p, price, signalName); }
        public bool CoverAtStop(int bar, Position p, double price, string signalName = "") { return ExitAtStop(bar, p, price, signalName); }

        Position Enter(int bar, PositionType type, OrderType order, double price, string signalName)
        {
            if (bar >= Bars.Count)
            {
                Alerts.Add(new Alert { Bar = bar, Action = type == PositionType.Long ? "Buy" : "Short", OrderType = order, Price = price, SignalName = signalName });
                return null;
            }
            double fill = Fill(bar, type == PositionType.Long, order, price);
            if (double.IsNaN(fill))
                return null;
            Position p = new Position { PositionType = type, Shares = shares, EntryBar = bar, EntryPrice = fill, EntryOrderType = order, EntrySignal = signalName };
            positions.Add(p);
            return p;
        }

        bool Exit(int bar, Position p, OrderType order, double price, string signalName)
        {
            if (p == null || !p.Active)
                return false;
            if (bar >= Bars.Count)
            {
                Alerts.Add(new Alert { Bar = bar, Action = p.PositionType == PositionType.Long ? "Sell" : "Cover", OrderType = order, Price = price, SignalName = signalName });
                return false;
            }
            double fill = Fill(bar, p.PositionType == PositionType.Short, order, price);
            if (double.IsNaN(fill))
                return false;
            p.Active = false;
            p.ExitBar = bar;
            p.ExitPrice = fill;
            p.ExitOrderType = order;
            p.ExitSignal = signalName;
            return true;
        }

        // the price an order gets on the bar, NaN when the bar doesn't reach a limit or stop price
        double Fill(int bar, bool buying, OrderType order, double price)
        {
            switch (order)
            {
                case OrderType.Market:
                    return Bars.Open[bar];
                case OrderType.Close:
                    return Bars.Close[bar];
                case OrderType.Limit:
                    return (buying ? Bars.Low[bar] <= price : Bars.High[bar] >= price) ? price : double.NaN;
                default:
                    return (buying ? Bars.High[bar] >= price : Bars.Low[bar] <= price) ? price : double.NaN;
            }
        }
    }
}
