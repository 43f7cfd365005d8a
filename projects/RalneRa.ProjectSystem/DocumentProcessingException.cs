using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.ProjectSystem
{
    public class DocumentProcessingException : Exception
    {
        public DocumentProcessingException(IEnumerable<CodeFileErrorInfo> errors, Exception innerException = null)
            : base(string.Join(Environment.NewLine, errors.Select(e => e.GetFormattedMessage())), innerException)
        {
            Errors = errors.ToList();
        }

        public IReadOnlyCollection<CodeFileErrorInfo> Errors { get; }
    }
}
