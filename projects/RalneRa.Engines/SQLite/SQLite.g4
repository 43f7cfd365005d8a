grammar SQLite;

// SQL grammar for the SQLite, PostgreSQL, MySQL, ODBC, Oracle and Snowflake scripts (SQLiteAnalyzer,
// SQLiteSymbolListener, FormatterListener, MatchingSegmentsListener). The camelCase clause rules and the
// _db/_new/_ref/_def name rules are those the listeners name; the bracket tokens are types 7/8 and 9/10.

options { caseInsensitive = true; }

parse
 : ( sql_stmt | SCOL | PREPROCESSOR_BLOCK )* EOF
 ;

sql_stmt
 : cteScope
 | select_stmt
 | insert_stmt
 | update_stmt
 | delete_stmt
 | create_table_stmt
 | drop_table_stmt
 ;

cteScope
 : K_WITH K_RECURSIVE? with_clause_element ( COMMA with_clause_element )*
   ( select_stmt | insert_stmt | update_stmt | delete_stmt )
 ;

with_clause_element
 : cte_table_name K_AS subquery
 ;

cte_table_name
 : table_name_new ( OPEN_PAR column_name_new ( COMMA column_name_new )* CLOSE_PAR )?
 ;

select_stmt
 : select_core chained_selects* orderByClause? ( limitClause ( offsetClause | COMMA expr )? )?
 ;

chained_selects
 : ( K_UNION K_ALL? | K_INTERSECT | K_EXCEPT ) select_core
 ;

select_core
 : selectClause fromClause? whereClause? groupByClause? havingClause?
   ( K_WINDOW window_name_def K_AS window_defn ( COMMA window_name_def K_AS window_defn )* )?
 | K_VALUES OPEN_PAR expr ( COMMA expr )* CLOSE_PAR ( COMMA OPEN_PAR expr ( COMMA expr )* CLOSE_PAR )*
 ;

selectClause
 : K_SELECT ( K_DISTINCT | K_ALL )? result_column ( COMMA result_column )*
 ;

result_column
 : ( table_name_ref DOT )? star
 | expr ( K_AS? column_alias )?
 ;

star
 : STAR
 ;

fromClause
 : K_FROM join_clause
 ;

join_clause
 : table_or_subquery ( join_operator table_or_subquery ( K_ON expr | K_USING OPEN_PAR column_name ( COMMA column_name )* CLOSE_PAR )? )*
 ;

join_operator
 : COMMA
 | K_NATURAL? ( K_LEFT K_OUTER? | K_RIGHT K_OUTER? | K_FULL K_OUTER? | K_INNER | K_CROSS )? K_JOIN
 ;

table_or_subquery
 : qualified_table_name ( K_AS? table_alias )?
 | table_function_name OPEN_PAR ( expr ( COMMA expr )* )? CLOSE_PAR ( K_AS? table_alias )?
 | subquery ( K_AS? table_alias )?
 | OPEN_PAR join_clause CLOSE_PAR
 ;

subquery
 : OPEN_PAR select_stmt CLOSE_PAR
 ;

whereClause
 : K_WHERE expr
 ;

groupByClause
 : K_GROUP K_BY expr ( COMMA expr )*
 ;

havingClause
 : K_HAVING expr
 ;

orderByClause
 : K_ORDER K_BY ordering_term ( COMMA ordering_term )*
 ;

ordering_term
 : expr ( K_ASC | K_DESC )? ( K_NULLS ( K_FIRST | K_LAST ) )?
 ;

limitClause
 : K_LIMIT expr
 ;

offsetClause
 : K_OFFSET expr
 ;

insert_stmt
 : ( K_INSERT ( K_OR ( K_REPLACE | K_ROLLBACK | K_ABORT | K_FAIL | K_IGNORE ) )? | K_REPLACE ) K_INTO insert_dest
   ( select_stmt | K_DEFAULT K_VALUES )
 ;

insert_dest
 : qualified_table_name ( OPEN_PAR column_name ( COMMA column_name )* CLOSE_PAR )?
 ;

update_stmt
 : updateClause setClause fromClause? whereClause?
 ;

updateClause
 : K_UPDATE ( K_OR ( K_REPLACE | K_ROLLBACK | K_ABORT | K_FAIL | K_IGNORE ) )? qualified_table_name
 ;

setClause
 : K_SET setClauseItem ( COMMA setClauseItem )*
 ;

setClauseItem
 : column_name ASSIGN expr
 ;

delete_stmt
 : K_DELETE K_FROM qualified_table_name whereClause?
 ;

create_table_stmt
 : K_CREATE ( K_TEMP | K_TEMPORARY )? K_TABLE ( K_IF K_NOT K_EXISTS )? ( database_name DOT )? table_name_new
   ( OPEN_PAR column_def ( COMMA column_def )* ( COMMA table_constraint )* CLOSE_PAR | K_AS select_stmt )
 ;

column_def
 : column_name_new type_name?
   ( ( K_CONSTRAINT any_name )?
     ( K_PRIMARY K_KEY ( K_ASC | K_DESC )? K_AUTOINCREMENT?
     | K_NOT? K_NULL
     | K_UNIQUE
     | K_CHECK OPEN_PAR expr CLOSE_PAR
     | K_DEFAULT expr
     | K_COLLATE any_name
     | foreign_key_clause
     )
   )*
 ;

type_name
 : any_name+ ( OPEN_PAR ( PLUS | MINUS )? NUMERIC_LITERAL ( COMMA ( PLUS | MINUS )? NUMERIC_LITERAL )? CLOSE_PAR )?
 ;

table_constraint
 : ( K_CONSTRAINT any_name )?
   ( ( K_PRIMARY K_KEY | K_UNIQUE ) OPEN_PAR any_name ( COMMA any_name )* CLOSE_PAR
   | K_CHECK OPEN_PAR expr CLOSE_PAR
   | K_FOREIGN K_KEY OPEN_PAR any_name ( COMMA any_name )* CLOSE_PAR foreign_key_clause
   )
 ;

foreign_key_clause
 : K_REFERENCES any_name ( OPEN_PAR any_name ( COMMA any_name )* CLOSE_PAR )?
   ( K_ON ( K_DELETE | K_UPDATE ) ( K_SET ( K_NULL | K_DEFAULT ) | K_CASCADE | K_RESTRICT | any_name any_name ) )*
 ;

drop_table_stmt
 : K_DROP K_TABLE ( K_IF K_EXISTS )? qualified_table_name
 ;

expr
 : NUMERIC_LITERAL
 | STRING_LITERAL
 | BLOB_LITERAL
 | K_NULL
 | K_TRUE
 | K_FALSE
 | K_CURRENT_TIME
 | K_CURRENT_DATE
 | K_CURRENT_TIMESTAMP
 | PREPROCESSOR_BLOCK
 | variable_ref
 | qualified_column_name
 | ( MINUS | PLUS | TILDE ) expr
 | expr DCOLON type_name
 | expr K_COLLATE any_name
 | expr PIPE2 expr
 | expr ( STAR | DIV | MOD ) expr
 | expr ( PLUS | MINUS ) expr
 | expr ( LT2 | GT2 | AMP | PIPE ) expr
 | expr ( LT | LT_EQ | GT | GT_EQ ) expr
 | expr ( ASSIGN | EQ | NOT_EQ1 | NOT_EQ2 ) expr
 | expr K_IS K_NOT? expr
 | expr K_NOT? K_BETWEEN expr K_AND expr
 | expr K_NOT? K_IN ( subquery | OPEN_PAR ( expr ( COMMA expr )* )? CLOSE_PAR )
 | expr K_NOT? ( K_LIKE | K_ILIKE | K_GLOB | K_REGEXP | K_MATCH ) expr ( K_ESCAPE expr )?
 | expr ( K_ISNULL | K_NOTNULL | K_NOT K_NULL )
 | K_NOT expr
 | expr K_AND expr
 | expr K_OR expr
 | function_name OPEN_PAR functionParameters? CLOSE_PAR ( K_OVER ( window_name_ref | window_defn ) )?
 | K_CAST OPEN_PAR expr K_AS type_name CLOSE_PAR
 | ( K_NOT? K_EXISTS )? subquery
 | OPEN_PAR expr ( COMMA expr )* CLOSE_PAR
 | caseExpr
 ;

functionParameters
 : K_DISTINCT? expr ( COMMA expr )*
 | STAR
 ;

window_defn
 : OPEN_PAR window_name_ref? ( K_PARTITION K_BY expr ( COMMA expr )* )? ( K_ORDER K_BY ordering_term ( COMMA ordering_term )* )?
   ( ( K_RANGE | K_ROWS | K_GROUPS ) ( K_BETWEEN frame_bound K_AND frame_bound | frame_bound ) )? CLOSE_PAR
 ;

frame_bound
 : K_UNBOUNDED ( K_PRECEDING | K_FOLLOWING )
 | K_CURRENT K_ROW
 | expr ( K_PRECEDING | K_FOLLOWING )
 ;

caseExpr
 : K_CASE expr? caseBody K_END
 ;

caseBody
 : caseItem+ caseElseItem?
 ;

caseItem
 : K_WHEN expr K_THEN expr
 ;

caseElseItem
 : K_ELSE expr
 ;

qualified_table_name
 : ( database_name DOT )? table_name_db
 ;

qualified_column_name
 : ( ( database_name DOT )? table_name_ref DOT )? column_name
 ;

table_name_db
 : any_name
 ;

table_name_ref
 : any_name
 ;

table_name_new
 : any_name
 ;

column_name
 : any_name
 ;

column_name_new
 : any_name
 ;

column_alias
 : any_name
 | STRING_LITERAL
 ;

table_alias
 : any_name
 ;

database_name
 : any_name
 ;

function_name
 : any_name
 | K_LEFT
 | K_RIGHT
 | K_IF
 | K_REPLACE
 ;

table_function_name
 : any_name
 ;

variable_ref
 : BIND_PARAMETER
 ;

window_name_def
 : any_name
 ;

window_name_ref
 : any_name
 ;

any_name
 : IDENTIFIER
 | K_ABORT | K_AUTOINCREMENT | K_CURRENT | K_FAIL | K_FIRST | K_FOLLOWING | K_GROUPS | K_IGNORE | K_KEY | K_LAST
 | K_NULLS | K_PRECEDING | K_RANGE | K_RECURSIVE | K_ROW | K_ROWS | K_TEMP | K_TEMPORARY | K_UNBOUNDED
 ;

SCOL : ';' ;
DOT : '.' ;
COMMA : ',' ;
ASSIGN : '=' ;
STAR : '*' ;
PLUS : '+' ;
OPEN_PAR : '(' ;
CLOSE_PAR : ')' ;
OPEN_BRACKET : '[' ;
CLOSE_BRACKET : ']' ;
MINUS : '-' ;
TILDE : '~' ;
PIPE2 : '||' ;
DIV : '/' ;
MOD : '%' ;
LT2 : '<<' ;
GT2 : '>>' ;
AMP : '&' ;
PIPE : '|' ;
LT : '<' ;
LT_EQ : '<=' ;
GT : '>' ;
GT_EQ : '>=' ;
EQ : '==' ;
NOT_EQ1 : '!=' ;
NOT_EQ2 : '<>' ;
DCOLON : '::' ;

K_ABORT : 'ABORT' ;
K_ALL : 'ALL' ;
K_AND : 'AND' ;
K_AS : 'AS' ;
K_ASC : 'ASC' ;
K_AUTOINCREMENT : 'AUTOINCREMENT' ;
K_BETWEEN : 'BETWEEN' ;
K_BY : 'BY' ;
K_CASCADE : 'CASCADE' ;
K_CASE : 'CASE' ;
K_CAST : 'CAST' ;
K_CHECK : 'CHECK' ;
K_COLLATE : 'COLLATE' ;
K_CONSTRAINT : 'CONSTRAINT' ;
K_CREATE : 'CREATE' ;
K_CROSS : 'CROSS' ;
K_CURRENT : 'CURRENT' ;
K_CURRENT_DATE : 'CURRENT_DATE' ;
K_CURRENT_TIME : 'CURRENT_TIME' ;
K_CURRENT_TIMESTAMP : 'CURRENT_TIMESTAMP' ;
K_DEFAULT : 'DEFAULT' ;
K_DELETE : 'DELETE' ;
K_DESC : 'DESC' ;
K_DISTINCT : 'DISTINCT' ;
K_DROP : 'DROP' ;
K_ELSE : 'ELSE' ;
K_END : 'END' ;
K_ESCAPE : 'ESCAPE' ;
K_EXCEPT : 'EXCEPT' ;
K_EXISTS : 'EXISTS' ;
K_FAIL : 'FAIL' ;
K_FALSE : 'FALSE' ;
K_FIRST : 'FIRST' ;
K_FOLLOWING : 'FOLLOWING' ;
K_FOREIGN : 'FOREIGN' ;
K_FROM : 'FROM' ;
K_FULL : 'FULL' ;
K_GLOB : 'GLOB' ;
K_GROUP : 'GROUP' ;
K_GROUPS : 'GROUPS' ;
K_HAVING : 'HAVING' ;
K_IF : 'IF' ;
K_IGNORE : 'IGNORE' ;
K_ILIKE : 'ILIKE' ;
K_IN : 'IN' ;
K_INNER : 'INNER' ;
K_INSERT : 'INSERT' ;
K_INTERSECT : 'INTERSECT' ;
K_INTO : 'INTO' ;
K_IS : 'IS' ;
K_ISNULL : 'ISNULL' ;
K_JOIN : 'JOIN' ;
K_KEY : 'KEY' ;
K_LAST : 'LAST' ;
K_LEFT : 'LEFT' ;
K_LIKE : 'LIKE' ;
K_LIMIT : 'LIMIT' ;
K_MATCH : 'MATCH' ;
K_NATURAL : 'NATURAL' ;
K_NOT : 'NOT' ;
K_NOTNULL : 'NOTNULL' ;
K_NULL : 'NULL' ;
K_NULLS : 'NULLS' ;
K_OFFSET : 'OFFSET' ;
K_ON : 'ON' ;
K_OR : 'OR' ;
K_ORDER : 'ORDER' ;
K_OUTER : 'OUTER' ;
K_OVER : 'OVER' ;
K_PARTITION : 'PARTITION' ;
K_PRECEDING : 'PRECEDING' ;
K_PRIMARY : 'PRIMARY' ;
K_RANGE : 'RANGE' ;
K_RECURSIVE : 'RECURSIVE' ;
K_REFERENCES : 'REFERENCES' ;
K_REGEXP : 'REGEXP' ;
K_REPLACE : 'REPLACE' ;
K_RESTRICT : 'RESTRICT' ;
K_RIGHT : 'RIGHT' ;
K_ROLLBACK : 'ROLLBACK' ;
K_ROW : 'ROW' ;
K_ROWS : 'ROWS' ;
K_SELECT : 'SELECT' ;
K_SET : 'SET' ;
K_TABLE : 'TABLE' ;
K_TEMP : 'TEMP' ;
K_TEMPORARY : 'TEMPORARY' ;
K_THEN : 'THEN' ;
K_TRUE : 'TRUE' ;
K_UNBOUNDED : 'UNBOUNDED' ;
K_UNION : 'UNION' ;
K_UNIQUE : 'UNIQUE' ;
K_UPDATE : 'UPDATE' ;
K_USING : 'USING' ;
K_VALUES : 'VALUES' ;
K_WHEN : 'WHEN' ;
K_WHERE : 'WHERE' ;
K_WINDOW : 'WINDOW' ;
K_WITH : 'WITH' ;

IDENTIFIER
 : '"' ( ~'"' | '""' )* '"'
 | '`' ( ~'`' | '``' )* '`'
 | '[' ~']'* ']'
 | [A-Z_\u00C0-\u1FFF\u3040-\uFEFF] [A-Z_0-9$\u00C0-\u1FFF\u3040-\uFEFF]*
 ;

NUMERIC_LITERAL
 : DIGIT+ ( '.' DIGIT* )? ( 'E' [-+]? DIGIT+ )?
 | '.' DIGIT+ ( 'E' [-+]? DIGIT+ )?
 | '0X' [0-9A-F]+
 ;

BIND_PARAMETER
 : '?' DIGIT*
 | [:@$] [A-Z_0-9\u00C0-\u1FFF\u3040-\uFEFF]+
 ;

STRING_LITERAL
 : '\'' ( ~'\'' | '\'\'' )* '\''
 ;

BLOB_LITERAL
 : 'X' STRING_LITERAL
 ;

PREPROCESSOR_BLOCK
 : '{' ( '"' ~'"'* '"' | ~[}"] )* '}'
 ;

SINGLE_LINE_COMMENT
 : '--' ~[\r\n]* '\r'? '\n'? -> channel(HIDDEN)
 ;

MULTILINE_COMMENT
 : '/*' .*? ( '*/' | EOF ) -> channel(HIDDEN)
 ;

SPACES
 : [ \u000B\t\r\n]+ -> skip
 ;

UNEXPECTED_CHAR
 : .
 ;

fragment DIGIT : [0-9] ;
