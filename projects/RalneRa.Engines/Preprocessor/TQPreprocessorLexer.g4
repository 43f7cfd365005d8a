lexer grammar TQPreprocessorLexer;

// Default mode: SQL text, kept token by token so that the code sections can be rebuilt from it.
SINGLE_LINE_COMMENT : '--' ~[\r\n]* ;
MULTILINE_COMMENT : '/*' .*? ( '*/' | EOF ) ;
BRACKETED : '[' ~[\]]* ']' ;
ESCAPED : '"' ( ~'"' | '""' )* '"' | '`' ( ~'`' | '``' )* '`' ;
STRING : '\'' ( ~'\'' | '\'\'' )* '\'' ;
PREPROCESSOR_BLOCK_OPEN : '{' -> pushMode(PREPROCESSOR) ;
WS : [ \t\r\n]+ ;
MISC : ~[{'"`[ \t\r\n\-/]+ | . ;

// Preprocessor mode: the directives between '{' and '}'.
mode PREPROCESSOR;

EXCLM : '!' ;
COMA : ',' ;
LPAREN : '(' ;
RPAREN : ')' ;
K_VAR : V A R | '$' ;
K_ASYNC : A S Y N C ;
K_QUERY : Q U E R Y ;
K_FUNCTION : F U N C T I O N ;
K_FUNCTIONH : F U N C T I O N H ;
K_COMMAND : C O M M A N D ;
K_HANDLER : H A N D L E R ;
K_OUTPUT : O U T P U T ;
OUTPUT_PRIORITY_MARKER : '#' ;
TYPE : I N T | S T R I N G | F L O A T | B O O L | D A T E T I M E ;
BOOL_VALUE : T R U E | F A L S E ;
NUMBER : '-'? [0-9]+ ( '.' [0-9]+ )? ;
PIPE : '|' ;
PP_STRING : '"' ~'"'* '"' ;
EQ : '=' ;
IDENTIFIER : [a-zA-Z_] [a-zA-Z_0-9]* | '\'' ~['\r\n]+ '\'' ;
PREPROCESSOR_WS : [ \t\r\n]+ -> channel(HIDDEN) ;
PREPROCESSOR_BLOCK_CLOSE : '}' -> popMode ;

fragment A : [aA] ;
fragment B : [bB] ;
fragment C : [cC] ;
fragment D : [dD] ;
fragment E : [eE] ;
fragment F : [fF] ;
fragment G : [gG] ;
fragment H : [hH] ;
fragment I : [iI] ;
fragment L : [lL] ;
fragment M : [mM] ;
fragment N : [nN] ;
fragment O : [oO] ;
fragment P : [pP] ;
fragment Q : [qQ] ;
fragment R : [rR] ;
fragment S : [sS] ;
fragment T : [tT] ;
fragment U : [uU] ;
fragment V : [vV] ;
fragment Y : [yY] ;
