namespace RalneRa.ProjectSystem
{
    public class ItemLineData
    {
        public ItemLineData(CodeFile item, int line, int charIndex, bool focus)
        {
            Item = item;
            Line = line;
            CharIndex = charIndex;
            Focus = focus;
        }

        public CodeFile Item { get; }

        public int Line { get; }

        public int CharIndex { get; }

        public bool Focus { get; }
    }
}
