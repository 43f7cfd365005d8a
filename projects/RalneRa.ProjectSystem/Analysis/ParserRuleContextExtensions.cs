using Antlr4.Runtime;

namespace RalneRa.ProjectSystem.Scripting
{
    public static class ParserRuleContextExtensions
    {
        /// <summary>
        /// Whether the caret is in the context's text or right after it.
        /// </summary>
        public static bool IsSelected(this ParserRuleContext context, int caretPosition) =>
            caretPosition >= context.Start.StartIndex && caretPosition <= (context.Stop ?? context.Start).StopIndex + 1;

        public static T FindParent<T>(this RuleContext context) where T : RuleContext
        {
            for (var parent = context.Parent; parent != null; parent = parent.Parent)
                if (parent is T found)
                    return found;
            return null;
        }
    }
}
