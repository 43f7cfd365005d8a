using System;
using System.IO;
using System.Diagnostics;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public class TQPreprocessorParser : Parser {
	protected static DFA[] decisionToDFA;
	protected static PredictionContextCache sharedContextCache = new PredictionContextCache();
	public const int
		SINGLE_LINE_COMMENT=1, MULTILINE_COMMENT=2, BRACKETED=3, ESCAPED=4, STRING=5, 
		PREPROCESSOR_BLOCK_OPEN=6, WS=7, MISC=8, EXCLM=9, COMA=10, LPAREN=11, 
		RPAREN=12, K_VAR=13, K_ASYNC=14, K_QUERY=15, K_FUNCTION=16, K_FUNCTIONH=17, 
		K_COMMAND=18, K_HANDLER=19, K_OUTPUT=20, OUTPUT_PRIORITY_MARKER=21, TYPE=22, 
		BOOL_VALUE=23, NUMBER=24, PIPE=25, PP_STRING=26, EQ=27, IDENTIFIER=28, 
		PREPROCESSOR_WS=29, PREPROCESSOR_BLOCK_CLOSE=30;
	public const int
		RULE_root = 0, RULE_trivia = 1, RULE_queryDeclaration = 2, RULE_commandDeclaration = 3, 
		RULE_eventName = 4, RULE_functionDeclaration = 5, RULE_paramName = 6, 
		RULE_parameterList = 7, RULE_section = 8, RULE_outputRef = 9, RULE_outputOverwriteFlag = 10, 
		RULE_outputRefName = 11, RULE_code = 12, RULE_variableDecl = 13, RULE_variableRef = 14, 
		RULE_formatSpecifier = 15, RULE_routineName = 16, RULE_paramDef = 17, 
		RULE_type = 18, RULE_literalValue = 19;
	public static readonly string[] ruleNames = {
		"root", "trivia", "queryDeclaration", "commandDeclaration", "eventName", 
		"functionDeclaration", "paramName", "parameterList", "section", "outputRef", 
		"outputOverwriteFlag", "outputRefName", "code", "variableDecl", "variableRef", 
		"formatSpecifier", "routineName", "paramDef", "type", "literalValue"
	};

	private static readonly string[] _LiteralNames = {
		null, null, null, null, null, null, "'{'", null, null, "'!'", "','", "'('", 
		"')'", null, null, null, null, null, null, null, null, "'#'", null, null, 
		null, "'|'", null, "'='", null, null, "'}'"
	};
	private static readonly string[] _SymbolicNames = {
		null, "SINGLE_LINE_COMMENT", "MULTILINE_COMMENT", "BRACKETED", "ESCAPED", 
		"STRING", "PREPROCESSOR_BLOCK_OPEN", "WS", "MISC", "EXCLM", "COMA", "LPAREN", 
		"RPAREN", "K_VAR", "K_ASYNC", "K_QUERY", "K_FUNCTION", "K_FUNCTIONH", 
		"K_COMMAND", "K_HANDLER", "K_OUTPUT", "OUTPUT_PRIORITY_MARKER", "TYPE", 
		"BOOL_VALUE", "NUMBER", "PIPE", "PP_STRING", "EQ", "IDENTIFIER", "PREPROCESSOR_WS", 
		"PREPROCESSOR_BLOCK_CLOSE"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "TQPreprocessorParser.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override int[] SerializedAtn { get { return _serializedATN; } }

	static TQPreprocessorParser() {
		decisionToDFA = new DFA[_ATN.NumberOfDecisions];
		for (int i = 0; i < _ATN.NumberOfDecisions; i++) {
			decisionToDFA[i] = new DFA(_ATN.GetDecisionState(i), i);
		}
	}

	public TQPreprocessorParser(ITokenStream input) : this(input, System.Console.Out, System.Console.Error) { }

	public TQPreprocessorParser(ITokenStream input, System.IO.TextWriter output, System.IO.TextWriter errorOutput)
		: base(input, output, errorOutput)
	{
		Interpreter = new ParserATNSimulator(this, _ATN, decisionToDFA, sharedContextCache);
	}

	public class RootContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode Eof() { return GetToken(TQPreprocessorParser.Eof, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public TriviaContext[] trivia() {
			return GetRuleContexts<TriviaContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public TriviaContext trivia(int i) {
			return GetRuleContext<TriviaContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public FunctionDeclarationContext functionDeclaration() {
			return GetRuleContext<FunctionDeclarationContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public CommandDeclarationContext commandDeclaration() {
			return GetRuleContext<CommandDeclarationContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public QueryDeclarationContext queryDeclaration() {
			return GetRuleContext<QueryDeclarationContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public VariableDeclContext[] variableDecl() {
			return GetRuleContexts<VariableDeclContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public VariableDeclContext variableDecl(int i) {
			return GetRuleContext<VariableDeclContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public SectionContext[] section() {
			return GetRuleContexts<SectionContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public SectionContext section(int i) {
			return GetRuleContext<SectionContext>(i);
		}
		public RootContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_root; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterRoot(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitRoot(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitRoot(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public RootContext root() {
		RootContext _localctx = new RootContext(Context, State);
		EnterRule(_localctx, 0, RULE_root);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 43;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(TokenStream,0,Context);
			while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.INVALID_ALT_NUMBER ) {
				if ( _alt==1 ) {
					{
					{
					State = 40;
					trivia();
					}
					} 
				}
				State = 45;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream,0,Context);
			}
			State = 49;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(TokenStream,1,Context) ) {
			case 1:
				{
				State = 46;
				functionDeclaration();
				}
				break;
			case 2:
				{
				State = 47;
				commandDeclaration();
				}
				break;
			case 3:
				{
				State = 48;
				queryDeclaration();
				}
				break;
			}
			State = 55;
			ErrorHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(TokenStream,3,Context);
			while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.INVALID_ALT_NUMBER ) {
				if ( _alt==1 ) {
					{
					State = 53;
					ErrorHandler.Sync(this);
					switch (TokenStream.LA(1)) {
					case SINGLE_LINE_COMMENT:
					case MULTILINE_COMMENT:
					case WS:
						{
						State = 51;
						trivia();
						}
						break;
					case PREPROCESSOR_BLOCK_OPEN:
						{
						State = 52;
						variableDecl();
						}
						break;
					default:
						throw new NoViableAltException(this);
					}
					} 
				}
				State = 57;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream,3,Context);
			}
			State = 61;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			while ((((_la) & ~0x3f) == 0 && ((1L << _la) & 510L) != 0)) {
				{
				{
				State = 58;
				section();
				}
				}
				State = 63;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
			}
			State = 64;
			Match(Eof);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class TriviaContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode WS() { return GetToken(TQPreprocessorParser.WS, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode SINGLE_LINE_COMMENT() { return GetToken(TQPreprocessorParser.SINGLE_LINE_COMMENT, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MULTILINE_COMMENT() { return GetToken(TQPreprocessorParser.MULTILINE_COMMENT, 0); }
		public TriviaContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_trivia; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterTrivia(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitTrivia(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitTrivia(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public TriviaContext trivia() {
		TriviaContext _localctx = new TriviaContext(Context, State);
		EnterRule(_localctx, 2, RULE_trivia);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 66;
			_la = TokenStream.LA(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 134L) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class QueryDeclarationContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_QUERY() { return GetToken(TQPreprocessorParser.K_QUERY, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ParameterListContext parameterList() {
			return GetRuleContext<ParameterListContext>(0);
		}
		public QueryDeclarationContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_queryDeclaration; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterQueryDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitQueryDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitQueryDeclaration(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public QueryDeclarationContext queryDeclaration() {
		QueryDeclarationContext _localctx = new QueryDeclarationContext(Context, State);
		EnterRule(_localctx, 4, RULE_queryDeclaration);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 68;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 71;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==K_QUERY) {
				{
				State = 69;
				Match(K_QUERY);
				State = 70;
				parameterList();
				}
			}

			State = 73;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class CommandDeclarationContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_HANDLER() { return GetToken(TQPreprocessorParser.K_HANDLER, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LPAREN() { return GetToken(TQPreprocessorParser.LPAREN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public EventNameContext[] eventName() {
			return GetRuleContexts<EventNameContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public EventNameContext eventName(int i) {
			return GetRuleContext<EventNameContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode RPAREN() { return GetToken(TQPreprocessorParser.RPAREN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] COMA() { return GetTokens(TQPreprocessorParser.COMA); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode COMA(int i) {
			return GetToken(TQPreprocessorParser.COMA, i);
		}
		public CommandDeclarationContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_commandDeclaration; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterCommandDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitCommandDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitCommandDeclaration(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public CommandDeclarationContext commandDeclaration() {
		CommandDeclarationContext _localctx = new CommandDeclarationContext(Context, State);
		EnterRule(_localctx, 6, RULE_commandDeclaration);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 75;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 76;
			Match(K_HANDLER);
			State = 77;
			Match(LPAREN);
			State = 78;
			eventName();
			State = 83;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			while (_la==COMA) {
				{
				{
				State = 79;
				Match(COMA);
				State = 80;
				eventName();
				}
				}
				State = 85;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
			}
			State = 86;
			Match(RPAREN);
			State = 87;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class EventNameContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IDENTIFIER() { return GetToken(TQPreprocessorParser.IDENTIFIER, 0); }
		public EventNameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_eventName; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterEventName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitEventName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitEventName(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public EventNameContext eventName() {
		EventNameContext _localctx = new EventNameContext(Context, State);
		EnterRule(_localctx, 8, RULE_eventName);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 89;
			Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class FunctionDeclarationContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public RoutineNameContext routineName() {
			return GetRuleContext<RoutineNameContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ParameterListContext parameterList() {
			return GetRuleContext<ParameterListContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_FUNCTION() { return GetToken(TQPreprocessorParser.K_FUNCTION, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_FUNCTIONH() { return GetToken(TQPreprocessorParser.K_FUNCTIONH, 0); }
		public FunctionDeclarationContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_functionDeclaration; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterFunctionDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitFunctionDeclaration(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFunctionDeclaration(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public FunctionDeclarationContext functionDeclaration() {
		FunctionDeclarationContext _localctx = new FunctionDeclarationContext(Context, State);
		EnterRule(_localctx, 10, RULE_functionDeclaration);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 91;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 92;
			_la = TokenStream.LA(1);
			if ( !(_la==K_FUNCTION || _la==K_FUNCTIONH) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			State = 93;
			routineName();
			State = 94;
			parameterList();
			State = 95;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class ParamNameContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IDENTIFIER() { return GetToken(TQPreprocessorParser.IDENTIFIER, 0); }
		public ParamNameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_paramName; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterParamName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitParamName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParamName(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public ParamNameContext paramName() {
		ParamNameContext _localctx = new ParamNameContext(Context, State);
		EnterRule(_localctx, 12, RULE_paramName);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 97;
			Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class ParameterListContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode LPAREN() { return GetToken(TQPreprocessorParser.LPAREN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode RPAREN() { return GetToken(TQPreprocessorParser.RPAREN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ParamDefContext[] paramDef() {
			return GetRuleContexts<ParamDefContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ParamDefContext paramDef(int i) {
			return GetRuleContext<ParamDefContext>(i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] COMA() { return GetTokens(TQPreprocessorParser.COMA); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode COMA(int i) {
			return GetToken(TQPreprocessorParser.COMA, i);
		}
		public ParameterListContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_parameterList; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterParameterList(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitParameterList(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParameterList(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public ParameterListContext parameterList() {
		ParameterListContext _localctx = new ParameterListContext(Context, State);
		EnterRule(_localctx, 14, RULE_parameterList);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 99;
			Match(LPAREN);
			State = 108;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if ((((_la) & ~0x3f) == 0 && ((1L << _la) & 272637952L) != 0)) {
				{
				State = 100;
				paramDef();
				State = 105;
				ErrorHandler.Sync(this);
				_la = TokenStream.LA(1);
				while (_la==COMA) {
					{
					{
					State = 101;
					Match(COMA);
					State = 102;
					paramDef();
					}
					}
					State = 107;
					ErrorHandler.Sync(this);
					_la = TokenStream.LA(1);
				}
				}
			}

			State = 110;
			Match(RPAREN);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class SectionContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public CodeContext code() {
			return GetRuleContext<CodeContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public OutputRefContext outputRef() {
			return GetRuleContext<OutputRefContext>(0);
		}
		public SectionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_section; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterSection(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitSection(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSection(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public SectionContext section() {
		SectionContext _localctx = new SectionContext(Context, State);
		EnterRule(_localctx, 16, RULE_section);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 113;
			ErrorHandler.Sync(this);
			switch ( Interpreter.AdaptivePredict(TokenStream,9,Context) ) {
			case 1:
				{
				State = 112;
				outputRef();
				}
				break;
			}
			State = 115;
			code();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class OutputRefContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_OUTPUT() { return GetToken(TQPreprocessorParser.K_OUTPUT, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public OutputRefNameContext outputRefName() {
			return GetRuleContext<OutputRefNameContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public OutputOverwriteFlagContext outputOverwriteFlag() {
			return GetRuleContext<OutputOverwriteFlagContext>(0);
		}
		public OutputRefContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_outputRef; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterOutputRef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitOutputRef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOutputRef(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public OutputRefContext outputRef() {
		OutputRefContext _localctx = new OutputRefContext(Context, State);
		EnterRule(_localctx, 18, RULE_outputRef);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 117;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 118;
			Match(K_OUTPUT);
			State = 119;
			outputRefName();
			State = 121;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==EXCLM) {
				{
				State = 120;
				outputOverwriteFlag();
				}
			}

			State = 123;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class OutputOverwriteFlagContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EXCLM() { return GetToken(TQPreprocessorParser.EXCLM, 0); }
		public OutputOverwriteFlagContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_outputOverwriteFlag; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterOutputOverwriteFlag(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitOutputOverwriteFlag(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOutputOverwriteFlag(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public OutputOverwriteFlagContext outputOverwriteFlag() {
		OutputOverwriteFlagContext _localctx = new OutputOverwriteFlagContext(Context, State);
		EnterRule(_localctx, 20, RULE_outputOverwriteFlag);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 125;
			Match(EXCLM);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class OutputRefNameContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IDENTIFIER() { return GetToken(TQPreprocessorParser.IDENTIFIER, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode OUTPUT_PRIORITY_MARKER() { return GetToken(TQPreprocessorParser.OUTPUT_PRIORITY_MARKER, 0); }
		public OutputRefNameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_outputRefName; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterOutputRefName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitOutputRefName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOutputRefName(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public OutputRefNameContext outputRefName() {
		OutputRefNameContext _localctx = new OutputRefNameContext(Context, State);
		EnterRule(_localctx, 22, RULE_outputRefName);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 127;
			Match(IDENTIFIER);
			State = 129;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==OUTPUT_PRIORITY_MARKER) {
				{
				State = 128;
				Match(OUTPUT_PRIORITY_MARKER);
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class CodeContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] SINGLE_LINE_COMMENT() { return GetTokens(TQPreprocessorParser.SINGLE_LINE_COMMENT); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode SINGLE_LINE_COMMENT(int i) {
			return GetToken(TQPreprocessorParser.SINGLE_LINE_COMMENT, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] MULTILINE_COMMENT() { return GetTokens(TQPreprocessorParser.MULTILINE_COMMENT); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MULTILINE_COMMENT(int i) {
			return GetToken(TQPreprocessorParser.MULTILINE_COMMENT, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] BRACKETED() { return GetTokens(TQPreprocessorParser.BRACKETED); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode BRACKETED(int i) {
			return GetToken(TQPreprocessorParser.BRACKETED, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] ESCAPED() { return GetTokens(TQPreprocessorParser.ESCAPED); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode ESCAPED(int i) {
			return GetToken(TQPreprocessorParser.ESCAPED, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] STRING() { return GetTokens(TQPreprocessorParser.STRING); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode STRING(int i) {
			return GetToken(TQPreprocessorParser.STRING, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] WS() { return GetTokens(TQPreprocessorParser.WS); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode WS(int i) {
			return GetToken(TQPreprocessorParser.WS, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode[] MISC() { return GetTokens(TQPreprocessorParser.MISC); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode MISC(int i) {
			return GetToken(TQPreprocessorParser.MISC, i);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public VariableRefContext[] variableRef() {
			return GetRuleContexts<VariableRefContext>();
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public VariableRefContext variableRef(int i) {
			return GetRuleContext<VariableRefContext>(i);
		}
		public CodeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_code; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterCode(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitCode(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitCode(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public CodeContext code() {
		CodeContext _localctx = new CodeContext(Context, State);
		EnterRule(_localctx, 24, RULE_code);
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 139;
			ErrorHandler.Sync(this);
			_alt = 1;
			do {
				switch (_alt) {
				case 1:
					{
					State = 139;
					ErrorHandler.Sync(this);
					switch (TokenStream.LA(1)) {
					case SINGLE_LINE_COMMENT:
						{
						State = 131;
						Match(SINGLE_LINE_COMMENT);
						}
						break;
					case MULTILINE_COMMENT:
						{
						State = 132;
						Match(MULTILINE_COMMENT);
						}
						break;
					case BRACKETED:
						{
						State = 133;
						Match(BRACKETED);
						}
						break;
					case ESCAPED:
						{
						State = 134;
						Match(ESCAPED);
						}
						break;
					case STRING:
						{
						State = 135;
						Match(STRING);
						}
						break;
					case WS:
						{
						State = 136;
						Match(WS);
						}
						break;
					case MISC:
						{
						State = 137;
						Match(MISC);
						}
						break;
					case PREPROCESSOR_BLOCK_OPEN:
						{
						State = 138;
						variableRef();
						}
						break;
					default:
						throw new NoViableAltException(this);
					}
					}
					break;
				default:
					throw new NoViableAltException(this);
				}
				State = 141;
				ErrorHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(TokenStream,13,Context);
			} while ( _alt!=2 && _alt!=global::Antlr4.Runtime.Atn.ATN.INVALID_ALT_NUMBER );
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class VariableDeclContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ParamDefContext paramDef() {
			return GetRuleContext<ParamDefContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		public VariableDeclContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_variableDecl; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterVariableDecl(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitVariableDecl(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitVariableDecl(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public VariableDeclContext variableDecl() {
		VariableDeclContext _localctx = new VariableDeclContext(Context, State);
		EnterRule(_localctx, 26, RULE_variableDecl);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 143;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 144;
			paramDef();
			State = 145;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class VariableRefContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_OPEN() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_OPEN, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IDENTIFIER() { return GetToken(TQPreprocessorParser.IDENTIFIER, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PREPROCESSOR_BLOCK_CLOSE() { return GetToken(TQPreprocessorParser.PREPROCESSOR_BLOCK_CLOSE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EQ() { return GetToken(TQPreprocessorParser.EQ, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PIPE() { return GetToken(TQPreprocessorParser.PIPE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public FormatSpecifierContext formatSpecifier() {
			return GetRuleContext<FormatSpecifierContext>(0);
		}
		public VariableRefContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_variableRef; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterVariableRef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitVariableRef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitVariableRef(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public VariableRefContext variableRef() {
		VariableRefContext _localctx = new VariableRefContext(Context, State);
		EnterRule(_localctx, 28, RULE_variableRef);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 147;
			Match(PREPROCESSOR_BLOCK_OPEN);
			State = 149;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==EQ) {
				{
				State = 148;
				Match(EQ);
				}
			}

			State = 151;
			Match(IDENTIFIER);
			State = 154;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==PIPE) {
				{
				State = 152;
				Match(PIPE);
				State = 153;
				formatSpecifier();
				}
			}

			State = 156;
			Match(PREPROCESSOR_BLOCK_CLOSE);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class FormatSpecifierContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PP_STRING() { return GetToken(TQPreprocessorParser.PP_STRING, 0); }
		public FormatSpecifierContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_formatSpecifier; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterFormatSpecifier(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitFormatSpecifier(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFormatSpecifier(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public FormatSpecifierContext formatSpecifier() {
		FormatSpecifierContext _localctx = new FormatSpecifierContext(Context, State);
		EnterRule(_localctx, 30, RULE_formatSpecifier);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 158;
			Match(PP_STRING);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class RoutineNameContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode IDENTIFIER() { return GetToken(TQPreprocessorParser.IDENTIFIER, 0); }
		public RoutineNameContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_routineName; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterRoutineName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitRoutineName(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitRoutineName(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public RoutineNameContext routineName() {
		RoutineNameContext _localctx = new RoutineNameContext(Context, State);
		EnterRule(_localctx, 32, RULE_routineName);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 160;
			Match(IDENTIFIER);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class ParamDefContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public TypeContext type() {
			return GetRuleContext<TypeContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ParamNameContext paramName() {
			return GetRuleContext<ParamNameContext>(0);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode EQ() { return GetToken(TQPreprocessorParser.EQ, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public LiteralValueContext literalValue() {
			return GetRuleContext<LiteralValueContext>(0);
		}
		public ParamDefContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_paramDef; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterParamDef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitParamDef(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParamDef(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public ParamDefContext paramDef() {
		ParamDefContext _localctx = new ParamDefContext(Context, State);
		EnterRule(_localctx, 34, RULE_paramDef);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 162;
			type();
			State = 163;
			paramName();
			State = 164;
			Match(EQ);
			State = 165;
			literalValue();
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class TypeContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode TYPE() { return GetToken(TQPreprocessorParser.TYPE, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode K_VAR() { return GetToken(TQPreprocessorParser.K_VAR, 0); }
		public TypeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_type; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterType(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitType(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitType(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public TypeContext type() {
		TypeContext _localctx = new TypeContext(Context, State);
		EnterRule(_localctx, 36, RULE_type);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 168;
			ErrorHandler.Sync(this);
			_la = TokenStream.LA(1);
			if (_la==K_VAR || _la==TYPE) {
				{
				State = 167;
				_la = TokenStream.LA(1);
				if ( !(_la==K_VAR || _la==TYPE) ) {
				ErrorHandler.RecoverInline(this);
				}
				else {
					ErrorHandler.ReportMatch(this);
				    Consume();
				}
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class LiteralValueContext : ParserRuleContext {
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode NUMBER() { return GetToken(TQPreprocessorParser.NUMBER, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode PP_STRING() { return GetToken(TQPreprocessorParser.PP_STRING, 0); }
		[System.Diagnostics.DebuggerNonUserCode]
		public ITerminalNode BOOL_VALUE() { return GetToken(TQPreprocessorParser.BOOL_VALUE, 0); }
		public LiteralValueContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_literalValue; } }
		[System.Diagnostics.DebuggerNonUserCode]
		public override void EnterRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.EnterLiteralValue(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override void ExitRule(IParseTreeListener listener) {
			ITQPreprocessorParserListener typedListener = listener as ITQPreprocessorParserListener;
			if (typedListener != null) typedListener.ExitLiteralValue(this);
		}
		[System.Diagnostics.DebuggerNonUserCode]
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			ITQPreprocessorParserVisitor<TResult> typedVisitor = visitor as ITQPreprocessorParserVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLiteralValue(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public LiteralValueContext literalValue() {
		LiteralValueContext _localctx = new LiteralValueContext(Context, State);
		EnterRule(_localctx, 38, RULE_literalValue);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 170;
			_la = TokenStream.LA(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & 92274688L) != 0)) ) {
			ErrorHandler.RecoverInline(this);
			}
			else {
				ErrorHandler.ReportMatch(this);
			    Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			ErrorHandler.ReportError(this, re);
			ErrorHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	private static int[] _serializedATN = {
		4,1,30,173,2,0,7,0,2,1,7,1,2,2,7,2,2,3,7,3,2,4,7,4,2,5,7,5,2,6,7,6,2,7,
		7,7,2,8,7,8,2,9,7,9,2,10,7,10,2,11,7,11,2,12,7,12,2,13,7,13,2,14,7,14,
		2,15,7,15,2,16,7,16,2,17,7,17,2,18,7,18,2,19,7,19,1,0,5,0,42,8,0,10,0,
		12,0,45,9,0,1,0,1,0,1,0,3,0,50,8,0,1,0,1,0,5,0,54,8,0,10,0,12,0,57,9,
		0,1,0,5,0,60,8,0,10,0,12,0,63,9,0,1,0,1,0,1,1,1,1,1,2,1,2,1,2,3,2,72,
		8,2,1,2,1,2,1,3,1,3,1,3,1,3,1,3,1,3,5,3,82,8,3,10,3,12,3,85,9,3,1,3,1,
		3,1,3,1,4,1,4,1,5,1,5,1,5,1,5,1,5,1,5,1,6,1,6,1,7,1,7,1,7,1,7,5,7,104,
		8,7,10,7,12,7,107,9,7,3,7,109,8,7,1,7,1,7,1,8,3,8,114,8,8,1,8,1,8,1,9,
		1,9,1,9,1,9,3,9,122,8,9,1,9,1,9,1,10,1,10,1,11,1,11,3,11,130,8,11,1,12,
		1,12,1,12,1,12,1,12,1,12,1,12,1,12,4,12,140,8,12,11,12,12,12,141,1,13,
		1,13,1,13,1,13,1,14,1,14,3,14,150,8,14,1,14,1,14,1,14,3,14,155,8,14,1,
		14,1,14,1,15,1,15,1,16,1,16,1,17,1,17,1,17,1,17,1,17,1,18,3,18,169,8,
		18,1,19,1,19,1,19,0,0,20,0,2,4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,
		34,36,38,0,4,2,0,1,2,7,7,1,0,16,17,2,0,13,13,22,22,2,0,23,24,26,
		26,177,0,43,1,0,0,0,2,66,1,0,0,0,4,68,1,0,0,0,6,75,1,0,0,0,8,89,1,0,0,
		0,10,91,1,0,0,0,12,97,1,0,0,0,14,99,1,0,0,0,16,113,1,0,0,0,18,117,1,0,
		0,0,20,125,1,0,0,0,22,127,1,0,0,0,24,139,1,0,0,0,26,143,1,0,0,0,28,147,
		1,0,0,0,30,158,1,0,0,0,32,160,1,0,0,0,34,162,1,0,0,0,36,168,1,0,0,0,38,
		170,1,0,0,0,40,42,3,2,1,0,41,40,1,0,0,0,42,45,1,0,0,0,43,41,1,0,0,0,43,
		44,1,0,0,0,44,49,1,0,0,0,45,43,1,0,0,0,46,50,3,10,5,0,47,50,3,6,3,0,48,
		50,3,4,2,0,49,46,1,0,0,0,49,47,1,0,0,0,49,48,1,0,0,0,49,50,1,0,0,0,50,
		55,1,0,0,0,51,54,3,2,1,0,52,54,3,26,13,0,53,51,1,0,0,0,53,52,1,0,0,0,
		54,57,1,0,0,0,55,53,1,0,0,0,55,56,1,0,0,0,56,61,1,0,0,0,57,55,1,0,0,0,
		58,60,3,16,8,0,59,58,1,0,0,0,60,63,1,0,0,0,61,59,1,0,0,0,61,62,1,0,0,
		0,62,64,1,0,0,0,63,61,1,0,0,0,64,65,5,0,0,1,65,1,1,0,0,0,66,67,7,0,0,
		0,67,3,1,0,0,0,68,71,5,6,0,0,69,70,5,15,0,0,70,72,3,14,7,0,71,69,1,0,
		0,0,71,72,1,0,0,0,72,73,1,0,0,0,73,74,5,30,0,0,74,5,1,0,0,0,75,76,5,6,
		0,0,76,77,5,19,0,0,77,78,5,11,0,0,78,83,3,8,4,0,79,80,5,10,0,0,80,82,
		3,8,4,0,81,79,1,0,0,0,82,85,1,0,0,0,83,81,1,0,0,0,83,84,1,0,0,0,84,86,
		1,0,0,0,85,83,1,0,0,0,86,87,5,12,0,0,87,88,5,30,0,0,88,7,1,0,0,0,89,90,
		5,28,0,0,90,9,1,0,0,0,91,92,5,6,0,0,92,93,7,1,0,0,93,94,3,32,16,0,94,
		95,3,14,7,0,95,96,5,30,0,0,96,11,1,0,0,0,97,98,5,28,0,0,98,13,1,0,0,0,
		99,108,5,11,0,0,100,105,3,34,17,0,101,102,5,10,0,0,102,104,3,34,17,0,
		103,101,1,0,0,0,104,107,1,0,0,0,105,103,1,0,0,0,105,106,1,0,0,0,106,109,
		1,0,0,0,107,105,1,0,0,0,108,100,1,0,0,0,108,109,1,0,0,0,109,110,1,0,0,
		0,110,111,5,12,0,0,111,15,1,0,0,0,112,114,3,18,9,0,113,112,1,0,0,0,113,
		114,1,0,0,0,114,115,1,0,0,0,115,116,3,24,12,0,116,17,1,0,0,0,117,118,
		5,6,0,0,118,119,5,20,0,0,119,121,3,22,11,0,120,122,3,20,10,0,121,120,
		1,0,0,0,121,122,1,0,0,0,122,123,1,0,0,0,123,124,5,30,0,0,124,19,1,0,0,
		0,125,126,5,9,0,0,126,21,1,0,0,0,127,129,5,28,0,0,128,130,5,21,0,0,129,
		128,1,0,0,0,129,130,1,0,0,0,130,23,1,0,0,0,131,140,5,1,0,0,132,140,5,
		2,0,0,133,140,5,3,0,0,134,140,5,4,0,0,135,140,5,5,0,0,136,140,5,7,0,0,
		137,140,5,8,0,0,138,140,3,28,14,0,139,131,1,0,0,0,139,132,1,0,0,0,139,
		133,1,0,0,0,139,134,1,0,0,0,139,135,1,0,0,0,139,136,1,0,0,0,139,137,1,
		0,0,0,139,138,1,0,0,0,140,141,1,0,0,0,141,139,1,0,0,0,141,142,1,0,0,0,
		142,25,1,0,0,0,143,144,5,6,0,0,144,145,3,34,17,0,145,146,5,30,0,0,146,
		27,1,0,0,0,147,149,5,6,0,0,148,150,5,27,0,0,149,148,1,0,0,0,149,150,1,
		0,0,0,150,151,1,0,0,0,151,154,5,28,0,0,152,153,5,25,0,0,153,155,3,30,
		15,0,154,152,1,0,0,0,154,155,1,0,0,0,155,156,1,0,0,0,156,157,5,30,0,0,
		157,29,1,0,0,0,158,159,5,26,0,0,159,31,1,0,0,0,160,161,5,28,0,0,161,33,
		1,0,0,0,162,163,3,36,18,0,163,164,3,12,6,0,164,165,5,27,0,0,165,166,3,
		38,19,0,166,35,1,0,0,0,167,169,7,2,0,0,168,167,1,0,0,0,168,169,1,0,0,
		0,169,37,1,0,0,0,170,171,7,3,0,0,171,39,1,0,0,0,17,43,49,53,55,61,71,
		83,105,108,113,121,129,139,141,149,154,168
	};

	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN);


}
