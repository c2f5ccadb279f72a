// Stand-in for Wealth-Lab Pro's strategies, their parameters and the strategy store. Not the real API.
using System.IO;

namespace WealthLab
{
    public class StrategyParameter
    {
        public string Name;
        public double Value;
        public double DefaultValue;
        public double Start;
        public double Stop;
        public double Step;

        public StrategyParameter(string name, double value, double start, double stop, double step)
        {
            Name = name;
            Value = DefaultValue = value;
            Start = start;
            Stop = stop;
            Step = step;
        }

        public void Reset()
        {
            Value = DefaultValue;
        }
    }

    public class Strategy
    {
        public string Code;
    }

    // strategies are C# files named after the strategy, anywhere below RootPath
    public class StrategyManager
    {
        public string RootPath;

        public Strategy Lookup(string name)
        {
            string root = RootPath.Replace('\\', Path.DirectorySeparatorChar);
            string file = Directory.GetFiles(root, name + ".cs", SearchOption.AllDirectories)[0];
            return new Strategy { Code = File.ReadAllText(file) };
        }

        // a strategy kept as a code file stores no values of its own: its parameters take their defaults
        public void LoadStrategyParameters(Strategy strategy, WealthScript script)
        {
            foreach (StrategyParameter p in script.Parameters)
                p.Reset();
        }
    }
}
