/*
 * Cuts the source of WFOScript's members out of the embedded WF.cs resource once, on first use,
 * dropping Execute() and the closing braces.
 */
using System.IO;

namespace RenbeVel.WalkForwardOptimization
{
    static class Src
    {
        // the WFO class code: the members of WFOScript, read from WF.cs, without its Execute()
        internal static readonly string SC = ReadWFOScriptMembers();

        static string ReadWFOScriptMembers()
        {
            using (StreamReader reader = new StreamReader(typeof(Src).Assembly.GetManifestResourceStream("WF.cs")))
            {
                string code = reader.ReadToEnd();
                int start = code.IndexOf("public int firstBarToTrade;");
                int execute = code.IndexOf("protected override void Execute()", start);
                // Execute is taken to end at its first "}", so its body must hold no braces; end
                // is the next-to-last "}", the class's when the file closes with class then
                // namespace.
                int afterExecute = code.IndexOf("}", execute) + 1;
                int end = code.LastIndexOf("}", code.LastIndexOf("}") - 1);
                return code.Substring(start, execute - start) + code.Substring(afterExecute, end - afterExecute);
            }
        }
    }
}
