using WealthLab;

namespace RenbeVel.WalkForwardOptimization
{
    public static class WalkForward
    {
        // the start for a strategy script: walk-forward optimizes the named strategy on the script's bars
        public static void Optimize(WealthScript ws, string strategy, int leadBars, int optBars, int tradeBars,
            string metric, PositionSize posSize, bool exitOnLastBar)
        {
            // Each call builds its own Worker from the arguments as given; nothing is checked
            // here.
            new Worker(ws, strategy, leadBars, optBars, tradeBars, metric, posSize, exitOnLastBar).Optimize();
        }
    }
}
