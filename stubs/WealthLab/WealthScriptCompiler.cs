// Stand-in for Wealth-Lab Pro's strategy compiler, on the framework's C# compiler. Not the real API.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Microsoft.CSharp;

namespace WealthLab
{
    public class WealthScriptCompiler
    {
        public string SourceCode;
        public List<CompilerError> CompilerErrors = new List<CompilerError>();

        public WealthScript CompileSource()
        {
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(WealthScript).Assembly.Location });
            options.GenerateInMemory = true;
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, SourceCode);
            foreach (CompilerError e in results.Errors)
                if (!e.IsWarning) CompilerErrors.Add(e);
            if (CompilerErrors.Count > 0)
                return null;
            foreach (Type t in results.CompiledAssembly.GetTypes())
                if (t.IsSubclassOf(typeof(WealthScript)))
                    return (WealthScript)Activator.CreateInstance(t);
            return null;
        }
    }
}
