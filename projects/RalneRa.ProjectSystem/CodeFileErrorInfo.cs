namespace RalneRa.ProjectSystem
{
    public class CodeFileErrorInfo
    {
        public CodeFileErrorInfo(int line, int charIndex, bool isCompilationError, string message, CodeFile codeFile)
        {
            Line = line;
            CharIndex = charIndex;
            IsCompilationError = isCompilationError;
            Message = message;
            CodeFile = codeFile;
        }

        public int Line { get; }

        public int CharIndex { get; }

        public bool IsCompilationError { get; }

        public bool IsCompileTime => IsCompilationError;

        public string Message { get; }

        public CodeFile CodeFile { get; }

        public string GetFormattedMessage() => $"{CodeFile?.Path}({Line + 1},{CharIndex + 1}): {Message}";

        public override string ToString() => GetFormattedMessage();
    }
}
