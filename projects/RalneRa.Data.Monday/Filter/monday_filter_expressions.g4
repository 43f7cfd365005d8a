grammar monday_filter_expressions;

// A filter formula over a board's columns, e.g. Status in ("Done", "Stuck") and [Due date] > "2024-01-01".
// monday.com applies one operator to all rules, so a formula joins its comparisons with AND only or OR only.
root : filter EOF ;

filter
 : comparison ( K_AND comparison )*
 | comparison ( K_OR comparison )+
 ;

comparison
 : col_name binary_operator literal_value
 | col_name set_operator literal_array
 ;

col_name : IDENTIFIER ;

binary_operator : '>' | '>=' | '<' | '<=' | '=' | '==' | '!=' | K_CONTAINS | K_NOT K_CONTAINS ;

boolean_operator : K_AND | K_OR ;

set_operator : K_IN | K_NOT K_IN ;

literal_array : '(' literal_value ( ',' literal_value )* ')' ;

literal_value : NUMERIC_LITERAL | STRING_LITERAL | K_NULL ;

K_AND : A N D ;
K_OR : O R ;
K_NOT : N O T ;
K_IN : I N ;
K_CONTAINS : C O N T A I N S ;
K_NULL : N U L L ;

IDENTIFIER : [a-zA-Z_] [a-zA-Z_0-9]* | '[' ~']'* ']' ;
NUMERIC_LITERAL : '-'? DIGIT+ ( '.' DIGIT* )? ;
STRING_LITERAL : '"' ~["\r\n]* '"' ;
WS : [ \t\r\n]+ -> skip ;

fragment DIGIT : [0-9] ;
fragment A : [aA] ;
fragment C : [cC] ;
fragment D : [dD] ;
fragment I : [iI] ;
fragment L : [lL] ;
fragment N : [nN] ;
fragment O : [oO] ;
fragment R : [rR] ;
fragment S : [sS] ;
fragment T : [tT] ;
fragment U : [uU] ;
