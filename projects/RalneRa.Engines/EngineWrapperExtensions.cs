namespace RalneRa.Engines
{
    public static class EngineWrapperExtensions
    {
        public static T FindEngine<T>(this IEngineWrapper wrapper) where T : IEngine
        {
            for (var engine = wrapper.InnerEngine; engine != null; engine = (engine as IEngineWrapper)?.InnerEngine)
            {
                if (engine is T found)
                    return found;
            }
            return default;
        }
    }
}
