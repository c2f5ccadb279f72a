/*
 * Runs a walk-forward optimization of a saved WealthLab strategy over the current script's bars,
 * then replays the chosen trades on the host script. Optimize splits the bars into consecutive
 * runs, each a fixed-length optimization window followed by a trading window. Worker threads share
 * the run list through GetNextRun, and each thread sweeps the strategy's parameters over its run's
 * optimization window with RunStrategy. After the threads are joined, each run's best parameters
 * are picked by RunInfo.FindBestParams and backtested over its trading window by TradeStrategy.
 * The resulting positions are re-entered and exited on the host script. WFOScript supplies order
 * wrappers that ignore orders outside a bar range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using WealthLab;


namespace RenbeVel.WalkForwardOptimization
{
    /// <summary>
    /// Holds the settings of one walk-forward job and the run list that every thread draws from;
    /// Optimize must be the entry point, because it builds the runs before any thread starts.
    /// </summary>
    class Worker
    {
        WealthScript ws;
        string strategy;
        /// <summary>
        /// leadBars only moves the start of the first optimization window; optBars is the window
        /// length and tradeBars the step between runs.
        /// </summary>
        int leadBars;
        int optBars;
        int tradeBars;
        string metric;
        /// <summary>
        /// Handed to every TradingSystemExecutor this class creates, in both the optimization
        /// sweeps and the trading backtests.
        /// </summary>
        PositionSize posSize;
        /// <summary>
        /// When true, a replayed position whose backtest exit falls after its run's EndTrade is
        /// closed at market on EndTrade instead.
        /// </summary>
        bool exitOnLastBar;

        /// <summary>
        /// Filled once in Optimize before any thread starts, and only read by index afterwards;
        /// each RunInfo is handed to exactly one thread, which alone writes its results list.
        /// </summary>
        private List<RunInfo> runInfoList = new List<RunInfo>();
        /// <summary>
        /// Shared cursor into runInfoList; it is only changed under runLock, so two threads can
        /// never receive the same run.
        /// </summary>
        private int CurRunIndex = 0;
        private object runLock = new object();
        private Thread[] threads;

        /// <summary>
        /// Claims the next unprocessed run for the caller, or returns null once all runs are handed
        /// out. Only the increment is locked: the index read from the cursor belongs to the caller
        /// alone, so the list access needs no lock.
        /// </summary>
        internal RunInfo GetNextRun
        {
            get
            {
                int curIndex;
                lock (runLock)
                {
                    curIndex = CurRunIndex++;
                }
                // The cursor keeps growing past Count on later calls, which is harmless because
                // every such index returns null.
                if (curIndex >= runInfoList.Count) return null;
                ws.PrintStatusBar("WFO: Loop " + curIndex.ToString() + " of " + runInfoList.Count.ToString());
                return runInfoList[curIndex];
            }
        }

        internal Worker(WealthScript WS, string Strategy, int LeadBars, int OptBars, int TradeBars, 
            string Metric, PositionSize PosSize, bool ExitOnLastBar)
        {
            ws = WS;
            strategy = Strategy;
            leadBars = LeadBars;
            optBars = OptBars;
            tradeBars = TradeBars;
            metric = Metric;
            posSize = PosSize;
            exitOnLastBar = ExitOnLastBar;
        }

        internal void Optimize()
        {
            // Example: leadBars=10, optBars=50, tradeBars=20 and 200 bars give first indexes 61,
            // 81, 101 and so on up to 181, so 7 runs. The first run trades bars 62..81 and
            // optimizes 11..61.
            int idxOptStart = 1 + leadBars + optBars; // add one; we can't evaluate the indicator on first bar of the array
            int idxOptStop = ws.Bars.Count;

            // Each pass makes one run whose trading window starts just after idxOptStart; the loop
            // advances by tradeBars so trading windows follow one another without overlap.
            while (idxOptStart < idxOptStop)
            {
                RunInfo ri = new RunInfo();
                ri.StartTrade = idxOptStart + 1;
                ri.EndTrade = idxOptStart + tradeBars;
                // Clamps the last run to the final bar index. In the example, 181+20=201 exceeds
                // 200, so EndTrade becomes 199.
                if (ri.EndTrade > idxOptStop) ri.EndTrade = idxOptStop - 1;
                ri.EndOpt = ri.StartTrade - 1;
                // The optimization window ends on the bar before trading starts and reaches back
                // optBars bars from there.
                ri.StartOpt = ri.EndOpt - optBars;
                ri.b = ws.Bars; 

                runInfoList.Add(ri);
                idxOptStart += tradeBars;
            }
            // One thread per logical processor. Threads beyond the number of runs are never
            // started, and the wait loop below skips them because they stay Unstarted.
            threads = new Thread[Environment.ProcessorCount];
            ws.PrintStatusBar("Running WFO Loops");
            for (int i = 0; i < threads.Length; i++)
            {
                ParameterizedThreadStart st = new ParameterizedThreadStart(this.RunStrategy);
                threads[i] = new Thread(st);

                // Each started thread takes its first run here; RunStrategy then keeps claiming
                // further runs through GetNextRun until none are left.
                RunInfo ri = GetNextRun;
                if (ri != null)
                    threads[i].Start(ri);
            }

            // after all Threads have been started, wait for them to finish
            for (int i = 0; i < threads.Length; i++)
                if (threads[i].ThreadState != System.Threading.ThreadState.Unstarted)
                    threads[i].Join(600000);  // give if enough time to reach completion

            // All optimization runs completed; run the TradeStrategy() using the optimized parameters 
            // and print the matched trades to the workspace
            ws.PrintStatusBar("Executing Trading Loop");

            // curTradeLoop is post-incremented in the status message, so after that message it is
            // one ahead of the run being processed.
            int curTradeLoop = 1;
            int numTradeLoops = runInfoList.Count;

            foreach (RunInfo ri in runInfoList)
            {
                ws.PrintStatusBar("Executing Trading Loop " + curTradeLoop++.ToString() + " of " + numTradeLoops.ToString());
                // Uses the sweep results the worker threads stored in ri.results for this run.
                List<double> parms = ri.FindBestParams(metric);

                // Backtests the chosen parameters over the whole bar series, with trading limited
                // to this run's StartTrade..EndTrade.
                TradingSystemExecutor tse = TradeStrategy(ri, parms, ws.Bars);

                foreach (Position p in tse.Performance.Results.Positions)
                {
                    int entryBar = p.EntryBar;
                    // Example: parameters [5, 2.5] and signal "Long" give "WFO Params: 5,2.5
                    // Long", so each replayed trade records which parameters produced it.
                    string entrySignal = this.ParmsToString(parms) + " " + p.EntrySignal;
                    bool isLong = p.PositionType == PositionType.Long;
                    // Re-enters each position on the host script at the same bar, with the same
                    // order type and price. Order types not listed here place no entry.
                    switch (p.EntryOrderType)
                    {
                        case OrderType.Market:
                            if (isLong)
                                ws.BuyAtMarket(entryBar, entrySignal);
                            else
                                ws.ShortAtMarket(entryBar, entrySignal);
                            break;
                        case OrderType.Limit:
                            if (isLong)
                                ws.BuyAtLimit(entryBar, p.EntryPrice, entrySignal);
                            else
                                ws.ShortAtLimit(entryBar, p.EntryPrice, entrySignal);
                            break;
                        case OrderType.Stop:
                            if (isLong)
                                ws.BuyAtStop(entryBar, p.EntryPrice, entrySignal);
                            else
                                ws.ShortAtStop(entryBar, p.EntryPrice, entrySignal);
                            break;
                        case OrderType.Close:
                            if (isLong)
                                ws.BuyAtClose(entryBar, entrySignal);
                            else
                                ws.ShortAtClose(entryBar, entrySignal);
                            break;
                    }
                    // Closed positions replay their exit; positions still open at the end of the
                    // backtest stay open on the host script.
                    if (!p.Active)
                    {
                        int exitBar = p.ExitBar;
                        // ws.LastPosition is the position the entry call above just opened, so
                        // each exit applies to the matching replayed trade.
                        if ((exitBar > ri.EndTrade) && exitOnLastBar)
                            ws.ExitAtMarket(ri.EndTrade, ws.LastPosition, "WFO: End Trade Period");
                        else
                        {
                            switch (p.ExitOrderType)
                            {
                                case OrderType.Market:
                                    ws.ExitAtMarket(exitBar, ws.LastPosition, p.ExitSignal);
                                    break;
                                case OrderType.Limit:
                                    ws.ExitAtLimit(exitBar, ws.LastPosition, p.ExitPrice, p.ExitSignal);
                                    break;
                                case OrderType.Stop:
                                    ws.ExitAtStop(exitBar, ws.LastPosition, p.ExitPrice, p.ExitSignal);
                                    break;
                                case OrderType.Close:
                                    ws.ExitAtClose(exitBar, ws.LastPosition, p.ExitSignal);
                                    break;
                            }
                            //principle psz override: if there's still an active position take it out at market
                            if (ws.IsLastPositionActive) ws.ExitAtMarket(exitBar, ws.LastPosition, "WFO:Market Override");
                        }
                    }
                    else
                    {
                        // Because curTradeLoop is already one ahead, this holds only while the
                        // last run is being replayed, so only its backtest's alerts are copied to
                        // the host.
                        if (curTradeLoop > numTradeLoops)
                        {
                            //clone alerts from tse backtest
                            foreach (Alert a in tse.Performance.Results.Alerts)
                                ws.Alerts.Add(a);
                        }
                    }
                }
            }
            ws.PrintStatusBar("Optimization Complete");
        }

        /// <summary>
        /// Joins the values with commas behind a fixed prefix. An empty list makes the Remove call
        /// below throw, since the builder's length is then zero.
        /// </summary>
        string ParmsToString(List<double> parms)
        {
            StringBuilder sb = new StringBuilder();

            foreach (double x in parms)
            {
                sb.Append(x.ToString() + ",");
            }
            // Drops the comma appended after the final value.
            sb.Remove(sb.Length - 1, 1); // remove trailing comma
            return "WFO Params: " + sb.ToString();
        }

        private object stratLock = new object();

        /// <summary>
        /// Compiles a fresh copy of the configured strategy, with the WFO code inserted, for one
        /// worker thread, and loads its saved parameter settings. The strategy argument is not
        /// used; this.strategy is looked up instead.
        /// </summary>
        WealthScript GetWS(string strategy)
        {

            string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fidelity Investments\\WealthLabPro\\1.0.0.0\\Data\\");
            

            WealthScript s;
            // Serializes lookup and compilation across the worker threads, so only one thread
            // creates a StrategyManager and compiler at a time.
            lock(stratLock)
            {
                StrategyManager sm = new StrategyManager();
                sm.RootPath = AppDataPath;

                Strategy s1 = sm.Lookup(this.strategy);

                WealthScriptCompiler wsc = new WealthScriptCompiler();
                wsc.SourceCode = InsertCode(s1.Code);
                s = wsc.CompileSource();
                if (wsc.CompilerErrors.Count > 0)
                    throw new ApplicationException("Unable to compile strategy " + this.strategy);

                // Loads the strategy's parameters into the compiled script, so Parameters has
                // entries for RunStrategy to sweep.
                sm.LoadStrategyParameters(s1, s);
                sm = null;
                wsc = null;
            }
            return s;
        }

        /// <summary>
        /// Compiles its own copy of the strategy, sets its parameters to parms, limits trading to
        /// ri.StartTrade..ri.EndTrade, and runs one backtest over b. Called only from Optimize
        /// after the threads are joined, so it takes no lock.
        /// </summary>
        public TradingSystemExecutor TradeStrategy(RunInfo ri, List<double> parms, Bars b)
        {
            string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fidelity Investments\\WealthLabPro\\1.0.0.0\\Data\\");

            StrategyManager sm = new StrategyManager();
            sm.RootPath = AppDataPath;

            Strategy s = sm.Lookup(strategy);
            WealthScriptCompiler wsc = new WealthScriptCompiler();
            wsc.SourceCode = InsertCode(s.Code);
            WealthScript wscript = wsc.CompileSource();

            if (wsc.CompilerErrors.Count > 0)
                throw new ApplicationException("Unable to compile strategy " + strategy);

            sm.LoadStrategyParameters(s, wscript);
            // parms is matched to Parameters by position, which holds because RunStrategy builds
            // each value list in the same Parameters order. A shorter list makes the indexer
            // throw.
            for (int i = 0; i < wscript.Parameters.Count; i++)
            {
                StrategyParameter sp = wscript.Parameters[i];
                sp.Value = parms[i];
            }

            //modify the backtest range of the wealthscript object
            wscript.GetType().GetField("firstBarToTrade").SetValue(wscript, ri.StartTrade);
            // Both bar limits are set through reflection by field name. If the compiled script's
            // type has no public field with that name, GetField returns null and SetValue throws.
            wscript.GetType().GetField("lastBarToTrade").SetValue(wscript, ri.EndTrade);

            TradingSystemExecutor tse = new TradingSystemExecutor();
            tse.PosSize = posSize;

            // Uses the full bar series so indicators have history before StartTrade; the limits
            // set above decide which bars may place orders.
            tse.Execute(wscript, b);
            return tse;
        }


        /// <summary>
        /// Sweeps the parameters of one run over its optimization window and stores one ParmInfo
        /// per backtest in ri.results. It then claims the next run and calls itself for it, so a
        /// thread keeps working until GetNextRun returns null.
        /// </summary>
        public void RunStrategy(object CurRunInfo)
        {
            RunInfo ri = (RunInfo)CurRunInfo;
            // Each thread compiles its own script instance, so the parameter values and bar limits
            // it changes are never shared with another thread.
            WealthScript ws = GetWS(strategy);
            IList<StrategyParameter> optParams = ws.Parameters;
            List<double> pv = null;

            //iterate over parameters; will be more than one only for multiple parameter strategies
            foreach (StrategyParameter sp in optParams)
            {
                // Parameters are swept one at a time, not as a grid: every other parameter is
                // Reset before this one steps. For example, A over 1..3 and B over 10..20 in steps
                // of 5 give 3+3=6 backtests, not 9.
                for (int i = 0; i < optParams.Count; i++)
                {
                    if (optParams[i] != sp)  //don't reset the optimized parm
                        optParams[i].Reset();
                }

                // Each step copies all current parameter values into a new list, so every ParmInfo
                // keeps its own values even though the same StrategyParameter objects are reused.
                for (double p = sp.Start; p <= sp.Stop; p = p + sp.Step)
                {
                    //passed as item in the result list
                    pv = new List<double>(optParams.Count);

                    sp.Value = p;

                    //build parmeter list
                    for (int i = 0; i < optParams.Count; i++)
                    {
                        pv.Add(optParams[i].Value);
                    }
                    //instantiate Backtester
                    TradingSystemExecutor tse = new TradingSystemExecutor();
                    tse.PosSize = posSize;

                    //specify backtest range
                    ws.GetType().GetField("firstBarToTrade").SetValue(ws, ri.StartOpt);
                    // Trading is limited to the optimization window StartOpt..EndOpt, while the
                    // backtest still runs over the run's full bars.
                    ws.GetType().GetField("lastBarToTrade").SetValue(ws, ri.EndOpt);
                    //run the backtest
                    tse.Execute(ws, ri.b);

                     // SysInfo copies the positions and alerts into its own lists, so the results
                     // do not depend on this executor once it is released.
                     SysInfo info = new SysInfo(tse.Performance.Results.APR, tse.Performance.Results.NetProfit,
                        tse.Performance.Results.ProfitPerBar, tse.Performance.Results.Positions,  //positions from within strategy range
                        tse.Performance.Results.Alerts);  //entire WS alert list, not just the range's

                    // ri.results is written only by this thread, since GetNextRun handed this run
                    // to no other.
                    ri.results.Add(new ParmInfo(pv, info));
                    tse = null;
                }
            }
            // Hands this thread another run. The recursion depth grows by one for each run the
            // thread takes.
            ri = GetNextRun;
            if (ri != null)
                RunStrategy(ri);
        }

        /// <summary>
        /// Rewrites entry calls in the strategy source to their WFO names, then inserts the text of
        /// Src.SC right after the opening brace that follows ": WealthScript".
        /// </summary>
        private string InsertCode(string code)
        {
            // substitutes WFO-specific trading methods and inserts the WFO class code

            code = code.Replace("BuyAtMarket", "BuyAtMarketWFO");
            code = code.Replace("ShortAtMarket", "ShortAtMarketWFO");
            code = code.Replace("BuyAtStop", "BuyAtStopWFO");
            code = code.Replace("ShortAtStop", "ShortAtStopWFO");
            code = code.Replace("BuyAtLimit", "BuyAtLimitWFO");
            code = code.Replace("ShortAtLimit", "ShortAtLimitWFO");
            code = code.Replace("BuyAtClose", "BuyAtCloseWFO");
            code = code.Replace("ShortAtClose", "ShortAtCloseWFO");

            // If ": WealthScript" is not found, IndexOf returns -1, the brace search starts at 0,
            // and the text goes after the first brace in the source.
            int indClass = code.IndexOf(": WealthScript");
            int insertOpenBrace = code.IndexOf("{", indClass + 1);
            code = code.Insert(insertOpenBrace + 1, "\n" + Src.SC);
            return code;
        }

        /// <summary>
        /// Copies bars from startBar up to, but not including, EndBar into a new Bars with the same
        /// symbol and scale. For example, 10 and 15 give five bars.
        /// </summary>
        private Bars SubBars(Bars bIn, int startBar, int EndBar)
        {
            Bars b = new Bars(bIn.Symbol, bIn.Scale, bIn.BarInterval);
            for (int i = startBar; i < EndBar; i++)
                b.Add(bIn.Date[i], bIn.Open[i], bIn.High[i], bIn.Low[i], bIn.Close[i], bIn.Volume[i]);
            return b;
        }
    }

    /// <summary>
    /// Keeps ParmInfo results ordered by ascending metric value, so the lowest is first and the
    /// highest is last.
    /// </summary>
    class MetricResult
    {
        // wrapper class to get around immutable key handling in SortedList
        // i.e. if two runs stack up with the same APR ... choose another key
        SortedList<double, ParmInfo> data = new SortedList<double, ParmInfo>();

        public void Add(double key, ParmInfo info)
        {

            int count = 0;
            // On a duplicate key, the key is raised by 0.001 and tried again. An entry still
            // colliding after nine raises leaves count at 10 and is not stored. For example, key 5
            // with 5 taken is stored as 5.001.
            while (data.ContainsKey(key) && count++ < 10)
                key += .001;
            if(count < 10) data.Add(key, info);
        }

        public IList<ParmInfo> Values
        {
            // Values are returned in ascending key order; FindBestParams reads the first or last
            // element.
            get { return data.Values; }
        }

        public int Count
        {
            get { return data.Count; }
        }
    }

    /// <summary>
    /// Snapshot of one backtest: its summary figures plus its positions and alerts, copied into
    /// lists this object owns.
    /// </summary>
    class SysInfo
    {
        public double APR;
        public double NetProfit;
        public double ProfitPerBar;
        public List<Position> positions = new List<Position>();
        public List<Alert> alerts = new List<Alert>();


        public SysInfo(double apr, double profit, double perbar, IList<Position> pos, IList<Alert> al)
        {
            APR = apr;
            NetProfit = profit;
            ProfitPerBar = perbar;
            positions.AddRange(pos);
            alerts.AddRange(al);
        }
    }

    /// <summary>
    /// One walk-forward step: its optimization and trading bar ranges, the bars to test on, and the
    /// sweep results gathered by one worker thread.
    /// </summary>
    class RunInfo
    {
        public List<ParmInfo> results = new List<ParmInfo>();

        /// <summary>
        /// Bar indexes. StartOpt..EndOpt bounds the optimization backtests and StartTrade..EndTrade
        /// the trading backtest, with EndOpt = StartTrade - 1.
        /// </summary>
        public int StartOpt;
        public int EndOpt;
        public int StartTrade;
        public int EndTrade;
        public Bars b;

        /// <summary>
        /// Scores every sweep result by the named metric and returns the parameter values of the
        /// best one. The lowest score wins for Drawdown and the highest for all other metrics. An
        /// unrecognized name adds nothing, so the final indexing throws.
        /// </summary>
        internal List<double> FindBestParams(string metric)
        {
            MetricResult mr = new MetricResult();
            IList<Position> pl = null;
            double numer, denom;

            foreach (ParmInfo p in results)
            {
                // numer and denom are reused with a different meaning by each metric that needs
                // them.
                numer = 0d; denom = 0d;

                switch (metric)
                {
                    case "APR": //highest
                        mr.Add(p.si.APR, p);
                        break;

                    case "Average Profit": //highest
                        mr.Add(p.si.NetProfit / p.si.positions.Count, p);    //average profit per trade
                        break;

                    // Largest drop of the running profit below its earlier peak, with the peak
                    // starting at 0. Trade profits +100, -30, -50, +20 give running totals 100,
                    // 70, 20, 40, so the drawdown is 80.
                    case "Drawdown":
                        double drawdown = 0d;
                        foreach (Position pos in p.si.positions)
                        {
                            numer += pos.NetProfit; //running profit
                            if (numer > denom)
                                denom = numer; //peak
                            if (denom - numer > drawdown)
                                drawdown = denom - numer;
                        }
                        mr.Add(drawdown, p);
                        break;  //can't use result.Metrics for anything beyond portfolio [not yet anyway]?

                    case "Net Profit": //highest
                        mr.Add(p.si.NetProfit, p);
                        break;

                    case "Profit per Bar":
                        mr.Add(p.si.ProfitPerBar, p);
                        break;
                    
                    // Gross wins divided by gross losses. Wins of 300 and losses of -100 give 3.
                    // With no losing or zero-profit trade, denom stays 0 and the fixed score
                    // 100000 ranks the result as best.
                    case "Profit Factor":
                        pl = p.si.positions;
                        foreach (Position pos in pl)
                        {
                            if (pos.NetProfit > 0)
                                numer += pos.NetProfit;
                            else
                                denom += pos.NetProfit;
                        }
                        if(denom != 0d)
                            mr.Add( numer / -denom, p); //positive profit factor
                        else 
                            mr.Add( 100000d, p); //positive infinity
                        break;

                    // Fraction of trades with positive profit, from 0 to 1. A result with no
                    // positions is skipped, so it cannot be chosen.
                    case "Winning Percentage":
                        pl = p.si.positions;
                        foreach (Position pos in pl)
                        {
                            if (pos.NetProfit > 0)
                                numer++;
                        }
                        if(pl.Count > 0)
                            mr.Add(numer / pl.Count, p);
                        break;
                } //end switch
            } //end foreach ParmInfo

            // Values is ascending, so index 0 holds the smallest drawdown.
            if (metric == "Drawdown") //for now return...will flip result and logic later
                return mr.Values[0].parmValues;

            // Last element holds the highest score. If no result was added, Count is 0 and the
            // index -1 throws.
            return mr.Values[mr.Count - 1].parmValues;
        }
    }

    /// <summary>
    /// Pairs one list of parameter values with the backtest figures it produced. The list is kept
    /// as given, not copied.
    /// </summary>
    class ParmInfo
    {
        public List<double> parmValues;
        public SysInfo si;

        public ParmInfo(List<double> ParmValues, SysInfo sysinfo)
        {
            parmValues = ParmValues;
            si = sysinfo;
        }
    }

    /// <summary>
    /// Base of order wrappers that act only inside the bar range firstBarToTrade..lastBarToTrade,
    /// both ends included, and otherwise return null or false without placing an order.
    /// </summary>
    public class WFOScript : WealthScript
    {
        /// <summary>
        /// Public, because Worker sets these fields by name through reflection on the compiled
        /// script before each backtest.
        /// </summary>
        public int firstBarToTrade;
        public int lastBarToTrade;

        /// <summary>
        /// Empty: this type supplies only helper methods, so it has no trading logic of its own to
        /// run.
        /// </summary>
        protected override void Execute()
        { 
            /*empty*/ 
        }

        /// <summary>
        /// Example: with limits 62..81, bar 61 returns null and places nothing, while bar 81 places
        /// the order.
        /// </summary>
        protected Position BuyAtMarketWFO(int bar, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? BuyAtMarket(bar, signalName) : null;
        }

        /// <summary>
        /// Overloads without a signal name pass an empty name to the full wrapper, so the same
        /// range check applies.
        /// </summary>
        protected Position BuyAtMarketWFO(int bar)
        {
            return BuyAtMarketWFO(bar, "");
        }

        protected bool CoverAtMarketWFO(int bar, Position p, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? CoverAtMarket(bar, p, signalName) : false;
        }

        protected bool CoverAtMarketWFO(int bar, Position p)
        {
            return CoverAtMarketWFO(bar, p, "");
        }

        protected bool SellAtMarketWFO(int bar, Position p, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? SellAtMarket(bar, p, signalName) : false;
        }

        protected bool SellAtMarketWFO(int bar, Position p)
        {
            return SellAtMarketWFO(bar, p, "");
        }

        protected Position ShortAtMarketWFO(int bar, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? ShortAtMarket(bar, signalName) : null;
        }

        protected Position ShortAtMarketWFO(int bar)
        {
            return ShortAtMarketWFO(bar, "");
        }

        protected Position BuyAtLimitWFO(int bar, double LimitPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? BuyAtLimit(bar, LimitPrice, signalName) : null;
        }

        protected Position BuyAtLimitWFO(int bar, double LimitPrice)
        {
            return BuyAtLimitWFO(bar, LimitPrice, "");
        }

        protected bool CoverAtLimitWFO(int bar, Position p, double LimitPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? CoverAtLimit(bar, p, LimitPrice, signalName) : false;
        }

        protected bool CoverAtLimitWFO(int bar, Position p, double LimitPrice)
        {
            return CoverAtLimitWFO(bar, p, LimitPrice, "");
        }

        protected bool SellAtLimitWFO(int bar, Position p, double LimitPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? SellAtLimit(bar, p, LimitPrice, signalName) : false;
        }

        protected bool SellAtLimitWFO(int bar, Position p, double LimitPrice)
        {
            return SellAtLimitWFO(bar, p, LimitPrice, "");
        }

        protected Position ShortAtLimitWFO(int bar, double LimitPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? ShortAtLimit(bar, LimitPrice, signalName) : null;
        }

        protected Position ShortAtLimitWFO(int bar, double LimitPrice)
        {
            return ShortAtLimitWFO(bar, LimitPrice, "");
        }

        protected Position BuyAtStopWFO(int bar, double stopPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? BuyAtStop(bar, stopPrice, signalName) : null;
        }

        protected Position BuyAtStopWFO(int bar, double stopPrice)
        {
            return BuyAtStopWFO(bar, stopPrice, "");
        }

        protected bool CoverAtStopWFO(int bar, Position p, double stopPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? CoverAtStop(bar, p, stopPrice, signalName) : false;
        }

        protected bool CoverAtStopWFO(int bar, Position p, double stopPrice)
        {
            return CoverAtStopWFO(bar, p, stopPrice, "");
        }

        protected bool SellAtStopWFO(int bar, Position p, double stopPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? SellAtStop(bar, p, stopPrice, signalName) : false;
        }

        protected bool SellAtStopWFO(int bar, Position p, double stopPrice)
        {
            return SellAtStopWFO(bar, p, stopPrice, "");
        }

        protected Position ShortAtStopWFO(int bar, double stopPrice, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? ShortAtStop(bar, stopPrice, signalName) : null;
        }

        protected Position ShortAtStopWFO(int bar, double stopPrice)
        {
            return ShortAtStopWFO(bar, stopPrice, "");
        }

        protected Position BuyAtCloseWFO(int bar, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? BuyAtClose(bar, signalName) : null;
        }

        protected Position BuyAtCloseWFO(int bar)
        {
            return BuyAtCloseWFO(bar, "");
        }

        protected bool SellAtCloseWFO(int bar, Position p, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? SellAtClose(bar, p, signalName) : false;
        }

        protected bool SellAtCloseWFO(int bar, Position p)
        {
            return SellAtCloseWFO(bar, p, "");
        }

        protected Position ShortAtCloseWFO(int bar, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? ShortAtClose(bar, signalName) : null;
        }

        protected Position ShortAtCloseWFO(int bar)
        {
            return ShortAtCloseWFO(bar, "");
        }

        protected bool CoverAtCloseWFO(int bar, Position p, string signalName)
        {
            return (bar >= firstBarToTrade && bar <= lastBarToTrade) ? CoverAtClose(bar, p, signalName) : false;
        }

        protected bool CoverAtCloseWFO(int bar, Position p)
        {
            return CoverAtCloseWFO(bar, p, "");
        }
    }
}
