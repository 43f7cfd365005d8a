using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RalneRa.Engines
{
    public class IdentifierService
    {
        private readonly QuoteMethod quoteMethod;
        private readonly HashSet<string> reservedWords;
        private readonly Regex validIdentifier;

        public IdentifierService(QuoteMethod quoteMethod, string[] reservedWords, string validIdentifierRegex)
        {
            this.quoteMethod = quoteMethod;
            this.reservedWords = new HashSet<string>(reservedWords, StringComparer.OrdinalIgnoreCase);
            this.validIdentifier = new Regex(validIdentifierRegex);
        }

        public IdentifierService(QuoteMethod quoteMethod, string validIdentifierRegex) : this(quoteMethod, new string[0], validIdentifierRegex)
        {
        }

        public string QuoteIdentifier(string identifier)
        {
            if (validIdentifier.IsMatch(identifier) && !reservedWords.Contains(identifier))
                return identifier;

            if (quoteMethod.HasFlag(QuoteMethod.Brackets))
                return "[" + identifier.Replace("]", "]]") + "]";
            if (quoteMethod.HasFlag(QuoteMethod.DoubleQuotes))
                return "\"" + identifier.Replace("\"", "\"\"") + "\"";
            if (quoteMethod.HasFlag(QuoteMethod.Backticks))
                return "`" + identifier.Replace("`", "``") + "`";
            if (quoteMethod.HasFlag(QuoteMethod.Parenthesees))
                return "(" + identifier + ")";
            return identifier;
        }
    }
}
