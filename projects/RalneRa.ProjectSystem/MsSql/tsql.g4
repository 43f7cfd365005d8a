grammar tsql;

// T-SQL grammar for the MsSQLScript analysis and formatting (MsSqlAnalyzer, MsFormatterListener,
// MsMatchingSegmentsListener). The token vocabulary and numbers are those of tsqlLexer.cs; the parser
// rules are those that ItsqlListener names. The _def/_new/_ref rules mark the names a symbol listener tracks.
// Generated with -package RalneRa.Lang.MsSql.Listeners; only tsqlParser.cs is kept, and of tsqlLexer.cs the members
// that the present lexer lacks go into tsqlLexer.Atn.cs (_serializedATN as a property, so that the present file's
// _ATN initializer finds it whatever the order of the two partial files).

options { caseInsensitive = true; }

tsql_file
    : (sql_clause | K_GO | ';' | PREPROCESSOR_BLOCK)* EOF
    ;

sql_clause
    : dml_clause
    | ddl_clause
    | begin_statement
    | break_statement
    | continue_statement
    | goto_statement
    | if_statement
    | return_statement
    | throw_statement
    | try_catch_statement
    | waitfor_statement
    | while_statement
    | print_statement
    | raiseerror_statement
    | another_statement
    ;

dml_clause
    : delete_statement
    | insert_statement
    | select_statement
    | update_statement
    ;

ddl_clause
    : create_index
    | create_procedure
    | create_statistics
    | create_table
    | create_view
    | alter_table
    | alter_database
    | drop_index
    | drop_procedure
    | drop_statistics
    | drop_table
    | drop_view
    ;

begin_statement
    : K_BEGIN ';'? sql_clause* K_END ';'?
    ;

break_statement
    : K_BREAK ';'?
    ;

continue_statement
    : K_CONTINUE ';'?
    ;

goto_statement
    : K_GOTO id ';'?
    ;

if_statement
    : K_IF search_condition sql_clause (K_ELSE sql_clause)? ';'?
    ;

return_statement
    : K_RETURN expression? ';'?
    ;

throw_statement
    : K_THROW ((DECIMAL | LOCAL_ID) ',' (STRING | LOCAL_ID) ',' (DECIMAL | LOCAL_ID))? ';'?
    ;

try_catch_statement
    : K_BEGIN K_TRY ';'? sql_clause+ K_END K_TRY ';'? K_BEGIN K_CATCH ';'? sql_clause* K_END K_CATCH ';'?
    ;

waitfor_statement
    : K_WAITFOR (K_DELAY | K_TIME) expression ';'?
    ;

while_statement
    : K_WHILE search_condition sql_clause
    ;

print_statement
    : K_PRINT expression ';'?
    ;

raiseerror_statement
    : K_RAISERROR '(' expression_list ')' (K_WITH id (',' id)*)? ';'?
    ;

another_statement
    : declare_statement
    | cursor_statement
    | execute_statement
    | security_statement
    | set_statment
    | transaction_statement
    | use_statement
    ;

delete_statement
    : with_expression?
      K_DELETE (K_TOP '(' expression ')' K_PERCENT?)?
      K_FROM? dml_table_source
      with_table_hints?
      output_clause?
      from_clause?
      (K_WHERE search_condition)?
      option_clause? ';'?
    ;

insert_statement
    : with_expression?
      K_INSERT (K_TOP '(' expression ')' K_PERCENT?)?
      K_INTO? dml_table_source
      with_table_hints?
      ('(' column_name_list ')')?
      output_clause?
      (table_value_constructor | derived_table | execute_statement | K_DEFAULT K_VALUES)
      option_clause? ';'?
    ;

select_statement
    : with_expression? query_expression order_by_clause? for_clause? option_clause? ';'?
    ;

update_statement
    : with_expression?
      K_UPDATE (K_TOP '(' expression ')' K_PERCENT?)?
      (ddl_object | rowset_function_limited)
      with_table_hints?
      K_SET update_elem (',' update_elem)*
      output_clause?
      from_clause?
      (K_WHERE search_condition_list)?
      option_clause? ';'?
    ;

output_clause
    : K_OUTPUT output_dml_list_elem (',' output_dml_list_elem)*
      (K_INTO ddl_object ('(' column_name_list ')')?)?
    ;

output_dml_list_elem
    : (output_column_name | expression) (K_AS? column_alias)?
    ;

output_column_name
    : table_name '.' ('*' | column_name)
    | K_DOLLAR_ACTION
    ;

create_index
    : K_CREATE K_UNIQUE? clustered? K_INDEX id K_ON table_name_with_hint
      '(' index_column_name (',' index_column_name)* ')'
      (K_WHERE search_condition)? index_options? (K_ON id)? ';'?
    ;

create_procedure
    : (K_CREATE (K_OR K_ALTER)? | K_ALTER) (K_PROC | K_PROCEDURE) func_proc_name (';' DECIMAL)?
      ('('? procedure_param (',' procedure_param)* ')'?)?
      (K_WITH procedure_option (',' procedure_option)*)?
      (K_FOR K_REPLICATION)? K_AS sql_clause+
    ;

procedure_param
    : variable_def K_AS? data_type K_VARYING? ('=' default_value)? (K_OUT | K_OUTPUT | K_READONLY)?
    ;

procedure_option
    : K_ENCRYPTION
    | K_RECOMPILE
    | execute_clause
    ;

create_statistics
    : K_CREATE K_STATISTICS id K_ON table_name_with_hint '(' column_name_list ')'
      (K_WITH (K_FULLSCAN | K_SAMPLE DECIMAL (K_PERCENT | K_ROWS) | K_STATS_STREAM) (',' K_NORECOMPUTE)?)? ';'?
    ;

create_table
    : K_CREATE K_TABLE (id '.')? table_name_new '(' column_def_table_constraint (','? column_def_table_constraint)* ','? ')'
      (K_ON id | K_DEFAULT)? ';'?
    ;

create_view
    : (K_CREATE (K_OR K_ALTER)? | K_ALTER) K_VIEW view_name ('(' column_name_list ')')?
      (K_WITH view_attribute (',' view_attribute)*)?
      K_AS select_statement (K_WITH K_CHECK K_OPTION)? ';'?
    ;

view_attribute
    : K_ENCRYPTION | K_SCHEMABINDING | K_VIEW_METADATA
    ;

alter_table
    : K_ALTER K_TABLE full_table_name
      ( K_SET '(' K_LOCK_ESCALATION '=' (K_AUTO | K_TABLE | K_DISABLE) ')'
      | K_ADD column_def_table_constraint (',' column_def_table_constraint)*
      | K_ALTER K_COLUMN column_definition
      | K_DROP (K_COLUMN | K_CONSTRAINT) id (',' id)*
      | (K_CHECK | K_NOCHECK) K_CONSTRAINT id
      ) ';'?
    ;

alter_database
    : K_ALTER K_DATABASE (id | K_CURRENT)
      (K_MODIFY K_NAME '=' id | K_COLLATE id | K_SET database_option (',' database_option)*) ';'?
    ;

database_option
    : id '='? (on_off | id | DECIMAL)? (K_WITH id id?)?
    ;

drop_index
    : K_DROP K_INDEX (K_IF K_EXISTS)? id ('.' id)* (K_ON full_table_name)? ';'?
    ;

drop_procedure
    : K_DROP (K_PROC | K_PROCEDURE) (K_IF K_EXISTS)? func_proc_name (',' func_proc_name)* ';'?
    ;

drop_statistics
    : K_DROP K_STATISTICS id ('.' id)* ';'?
    ;

drop_table
    : K_DROP K_TABLE (K_IF K_EXISTS)? full_table_name (',' full_table_name)* ';'?
    ;

drop_view
    : K_DROP K_VIEW (K_IF K_EXISTS)? view_name (',' view_name)* ';'?
    ;

rowset_function_limited
    : openquery
    | opendatasource
    ;

openquery
    : K_OPENQUERY '(' id ',' STRING ')'
    ;

opendatasource
    : K_OPENDATASOURCE '(' STRING ',' STRING ')' '.' id? '.' id? '.' id
    ;

declare_statement
    : K_DECLARE declare_local (',' declare_local)* ';'?
    | K_DECLARE variable_tbl_def K_AS? table_type_definition ';'?
    ;

cursor_statement
    : K_CLOSE K_GLOBAL? cursor_name_ref ';'?
    | K_DEALLOCATE K_GLOBAL? cursor_name_ref ';'?
    | declare_cursor
    | fetch_cursor
    | K_OPEN K_GLOBAL? cursor_name_ref ';'?
    ;

execute_statement
    : (K_EXEC | K_EXECUTE) (variable_ref '=')? func_proc_name (execute_statement_arg (',' execute_statement_arg)*)? ';'?
    | (K_EXEC | K_EXECUTE) '(' execute_var_string ('+' execute_var_string)* ')' (K_AS? (K_LOGIN | K_USER) '=' STRING)? ';'?
    ;

execute_statement_arg
    : (LOCAL_ID '=')? (expression (K_OUTPUT | K_OUT)? | K_DEFAULT)
    ;

execute_var_string
    : variable_ref
    | STRING
    ;

security_statement
    : execute_clause ';'?
    | (K_GRANT | K_DENY | K_REVOKE) ~(K_TO | K_FROM | ';')* (K_TO | K_FROM) id (',' id)* (K_WITH K_GRANT K_OPTION | K_CASCADE)? ';'?
    | K_REVERT ';'?
    ;

set_statment
    : K_SET variable_ref ('.' id)? '=' expression ';'?
    | K_SET variable_ref assignment_operator expression ';'?
    | K_SET variable_ref '=' K_CURSOR declare_set_cursor_common (K_FOR (K_READ K_ONLY | K_UPDATE (K_OF column_name_list)?))? ';'?
    | set_special
    ;

transaction_statement
    : K_BEGIN K_DISTRIBUTED? (K_TRAN | K_TRANSACTION) (id | LOCAL_ID)? (K_WITH K_MARK STRING?)? ';'?
    | K_COMMIT (K_TRAN | K_TRANSACTION) (id | LOCAL_ID)? ';'?
    | K_COMMIT K_WORK? ';'?
    | K_ROLLBACK (K_TRAN | K_TRANSACTION) (id | LOCAL_ID)? ';'?
    | K_ROLLBACK K_WORK? ';'?
    | K_SAVE (K_TRAN | K_TRANSACTION) (id | LOCAL_ID)? ';'?
    ;

use_statement
    : K_USE id ';'?
    ;

execute_clause
    : (K_EXEC | K_EXECUTE) K_AS (K_CALLER | K_SELF | K_OWNER | STRING)
    ;

declare_local
    : variable_def K_AS? data_type ('=' expression)?
    ;

variable_tbl_source
    : LOCAL_ID
    ;

variable_tbl_def
    : LOCAL_ID
    ;

variable_def
    : LOCAL_ID
    ;

variable_ref
    : LOCAL_ID
    ;

table_type_definition
    : K_TABLE '(' column_def_table_constraint (','? column_def_table_constraint)* ','? ')'
    ;

column_def_table_constraint
    : column_definition
    | table_constraint
    ;

column_definition
    : column_name_new (data_type | K_AS expression) (K_COLLATE id)? null_notnull?
      ((K_CONSTRAINT id)? K_DEFAULT constant_expression | K_IDENTITY ('(' number ',' number ')')? (K_NOT K_FOR K_REPLICATION)?)?
      K_ROWGUIDCOL?
      column_constraint*
    ;

column_constraint
    : (K_CONSTRAINT id)?
      ( null_notnull
      | (K_PRIMARY K_KEY | K_UNIQUE) clustered? index_options?
      | K_CHECK '(' search_condition ')'
      | (K_FOREIGN K_KEY)? K_REFERENCES full_table_name ('(' id (',' id)* ')')? (K_ON (K_DELETE | K_UPDATE) (K_CASCADE | K_SET (K_NULL | K_DEFAULT) | id id))*
      | K_DEFAULT constant_expression
      )
    ;

table_constraint
    : (K_CONSTRAINT id)?
      ( (K_PRIMARY K_KEY | K_UNIQUE) clustered? '(' index_column_name (',' index_column_name)* ')' index_options? (K_ON id)?
      | K_CHECK '(' search_condition ')'
      | K_FOREIGN K_KEY '(' id (',' id)* ')' K_REFERENCES full_table_name ('(' id (',' id)* ')')? (K_ON (K_DELETE | K_UPDATE) (K_CASCADE | K_SET (K_NULL | K_DEFAULT) | id id))*
      )
    ;

index_options
    : K_WITH '(' index_option (',' index_option)* ')'
    ;

index_option
    : ~(',' | ')')+
    ;

declare_cursor
    : K_DECLARE cursor_name_def
      ( K_CURSOR (declare_set_cursor_common (K_FOR K_UPDATE (K_OF column_name_list)?)?)?
      | K_INSENSITIVE? K_SCROLL? K_CURSOR K_FOR select_statement (K_FOR (K_READ K_ONLY | K_UPDATE (K_OF column_name_list)?))?
      ) ';'?
    ;

declare_set_cursor_common
    : (K_LOCAL | K_GLOBAL)?
      (K_FORWARD_ONLY | K_SCROLL)? (K_STATIC | K_KEYSET | K_DYNAMIC | K_FAST_FORWARD)?
      (K_READ_ONLY | K_SCROLL_LOCKS | K_OPTIMISTIC)? K_TYPE_WARNING?
      K_FOR select_statement
    ;

fetch_cursor
    : K_FETCH ((K_NEXT | K_PRIOR | K_FIRST | K_LAST | K_ABSOLUTE expression | K_RELATIVE expression)? K_FROM)?
      K_GLOBAL? cursor_name_ref (K_INTO variable_ref (',' variable_ref)*)? ';'?
    ;

set_special
    : K_SET ~(LOCAL_ID | K_TRANSACTION | K_IDENTITY_INSERT) ~';' ';'?
    | K_SET K_TRANSACTION K_ISOLATION K_LEVEL
      (K_READ K_UNCOMMITTED | K_READ K_COMMITTED | K_REPEATABLE K_READ | K_SNAPSHOT | K_SERIALIZABLE) ';'?
    | K_SET K_IDENTITY_INSERT full_table_name on_off ';'?
    ;

expression
    : K_DEFAULT
    | K_NULL
    | variable_ref
    | constant
    | function_call
    | expression K_COLLATE id
    | case_expr
    | full_column_name
    | '(' expression ')'
    | '(' subquery ')'
    | '~' expression
    | expression ('*' | '/' | '%') expression
    | ('+' | '-') expression
    | expression ('+' | '-' | '&' | '^' | '|') expression
    ;

constant_expression
    : K_NULL
    | constant
    | function_call
    | variable_ref
    | '(' constant_expression ')'
    ;

subquery
    : select_statement
    ;

dml_table_source
    : ddl_object
    | rowset_function_limited
    ;

with_expression
    : K_WITH common_table_expression (',' common_table_expression)*
    ;

common_table_expression
    : table_name_new column_list_cte? K_AS '(' select_statement ')'
    ;

update_elem
    : (variable_ref '=')? (full_column_name | variable_ref) ('=' | assignment_operator) expression
    ;

search_condition_list
    : search_condition (',' search_condition)*
    ;

search_condition
    : search_condition_or (K_OR search_condition_or)*
    ;

search_condition_or
    : search_condition_not (K_AND search_condition_not)*
    ;

search_condition_not
    : K_NOT? predicate
    ;

predicate
    : K_EXISTS '(' subquery ')'
    | expression comparison_operator expression
    | expression comparison_operator (K_ALL | K_SOME | K_ANY) '(' subquery ')'
    | expression K_NOT? K_BETWEEN expression K_AND expression
    | expression K_NOT? K_IN '(' (subquery | expression_list) ')'
    | expression K_NOT? K_LIKE expression (K_ESCAPE expression)?
    | expression K_IS null_notnull
    | '(' search_condition ')'
    ;

query_expression
    : (query_specification | '(' query_expression ')') union*
    ;

union
    : (K_UNION K_ALL? | K_EXCEPT | K_INTERSECT) (query_specification | '(' query_expression ')')
    ;

query_specification
    : K_SELECT (K_ALL | K_DISTINCT)? (K_TOP expression K_PERCENT? (K_WITH K_TIES)?)?
      select_list
      (K_INTO table_name_new)?
      from_clause?
      (K_WHERE search_condition)?
      (K_GROUP K_BY group_by_item (',' group_by_item)*)?
      (K_HAVING search_condition)?
    ;

from_clause
    : K_FROM table_source (',' table_source)*
    ;

order_by_clause
    : K_ORDER K_BY order_by_expression (',' order_by_expression)*
      (K_OFFSET expression (K_ROW | K_ROWS) (K_FETCH (K_FIRST | K_NEXT) expression (K_ROW | K_ROWS) K_ONLY)?)?
    ;

for_clause
    : K_FOR K_BROWSE
    | K_FOR K_XML K_AUTO xml_common_directives*
    | K_FOR K_XML K_PATH ('(' STRING ')')? xml_common_directives*
    ;

xml_common_directives
    : ',' (K_BASE64 | K_TYPE | K_ROOT ('(' STRING ')')?)
    ;

order_by_expression
    : expression (K_ASC | K_DESC)?
    ;

group_by_item
    : expression
    ;

option_clause
    : K_OPTION '(' option (',' option)* ')'
    ;

option
    : K_OPTIMIZE K_FOR '(' optimize_for_arg (',' optimize_for_arg)* ')'
    | ~(',' | ')' | '(')+
    ;

optimize_for_arg
    : variable_ref (K_UNKNOWN | '=' constant)
    ;

select_list
    : select_list_elem (',' select_list_elem)*
    ;

select_list_elem
    : (table_name '.')? star
    | variable_ref ('=' | assignment_operator) expression
    | column_alias '=' expression
    | expression (K_AS? column_alias)?
    ;

star
    : '*'
    ;

partition_by_clause
    : K_PARTITION K_BY expression_list
    ;

table_source
    : table_source_item_joined
    | '(' table_source_item_joined ')'
    ;

table_source_item_joined
    : table_source_item join_part*
    ;

table_source_item
    : table_name_with_hint as_table_alias?
    | rowset_function as_table_alias?
    | derived_table as_table_alias column_alias_list?
    | change_table as_table_alias
    | function_call as_table_alias?
    | variable_tbl_source as_table_alias?
    ;

change_table
    : K_CHANGETABLE '(' K_CHANGES full_table_name ',' (K_NULL | DECIMAL | variable_ref) ')'
    ;

join_part
    : (K_INNER | (K_LEFT | K_RIGHT | K_FULL) K_OUTER?)? (K_LOOP | K_HASH | K_MERGE | K_REMOTE)? K_JOIN table_source K_ON search_condition
    | K_CROSS K_JOIN table_source
    | (K_CROSS | K_OUTER) K_APPLY table_source
    ;

table_name_with_hint
    : full_table_name with_table_hints?
    ;

rowset_function
    : K_OPENROWSET '('
      ( K_BULK STRING ',' bulk_option (',' bulk_option)*
      | STRING ',' STRING (';' STRING ';' STRING)? ',' (full_table_name | STRING)
      ) ')'
    ;

bulk_option
    : id ('=' (DECIMAL | STRING))?
    ;

derived_table
    : '(' subquery ')'
    | subquery
    | '(' table_value_constructor ')'
    ;

function_call
    : ranking_windowed_function
    | aggregate_windowed_function
    | func_proc_name '(' expression_list? ')' over_clause?
    | (K_BINARY_CHECKSUM | K_CHECKSUM) '(' '*' ')'
    | K_CAST '(' expression K_AS data_type ')'
    | (K_CONVERT | K_TRY_CONVERT) '(' data_type ',' expression (',' expression)? ')'
    | (K_PARSE | K_TRY_PARSE) '(' expression K_AS data_type (K_USING expression)? ')'
    | (K_COALESCE | K_LEFT | K_RIGHT) '(' expression_list ')'
    | (K_DATEADD | K_DATEDIFF) '(' datepart ',' expression ',' expression ')'
    | (K_DATENAME | K_DATEPART) '(' datepart ',' expression ')'
    | K_IDENTITY '(' data_type (',' number ',' number)? ')'
    | K_NULLIF '(' expression ',' expression ')'
    | K_CURRENT_TIMESTAMP
    | K_CURRENT_USER
    | K_SESSION_USER
    | K_SYSTEM_USER
    | K_USER
    | K_MIN_ACTIVE_ROWVERSION
    ;

datepart
    : id
    ;

as_table_alias
    : K_AS? table_alias
    ;

table_alias
    : id with_table_hints?
    ;

with_table_hints
    : K_WITH? '(' table_hint (',' table_hint)* ')'
    ;

table_hint
    : K_INDEX ('(' index_value (',' index_value)* ')' | '=' index_value)
    | K_FORCESEEK ('(' index_value '(' index_column_name (',' index_column_name)* ')' ')')?
    | id ('=' DECIMAL)?
    ;

index_column_name
    : id (K_ASC | K_DESC)?
    ;

index_value
    : id
    | DECIMAL
    ;

column_alias_list
    : '(' column_alias (',' column_alias)* ')'
    ;

column_alias
    : id
    | STRING
    ;

table_value_constructor
    : K_VALUES '(' expression_list ')' (',' '(' expression_list ')')*
    ;

expression_list
    : expression (',' expression)*
    ;

case_expr
    : K_CASE expression (K_WHEN expression K_THEN expression)+ (K_ELSE expression)? K_END
    | K_CASE (K_WHEN search_condition K_THEN expression)+ (K_ELSE expression)? K_END
    ;

ranking_windowed_function
    : (K_RANK | K_DENSE_RANK | K_ROW_NUMBER) '(' ')' over_clause
    | K_NTILE '(' expression ')' over_clause
    ;

aggregate_windowed_function
    : (K_AVG | K_MAX | K_MIN | K_SUM | K_STDEV | K_STDEVP | K_VAR | K_VARP) '(' all_distinct_expression ')' over_clause?
    | (K_COUNT | K_COUNT_BIG) '(' ('*' | all_distinct_expression) ')' over_clause?
    | K_CHECKSUM_AGG '(' all_distinct_expression ')'
    | K_GROUPING '(' expression ')'
    | K_GROUPING_ID '(' expression_list ')'
    ;

all_distinct_expression
    : (K_ALL | K_DISTINCT)? expression
    ;

over_clause
    : K_OVER '(' partition_by_clause? order_by_clause? row_or_range_clause? ')'
    ;

row_or_range_clause
    : (K_ROWS | K_RANGE) window_frame_extent
    ;

window_frame_extent
    : window_frame_preceding
    | K_BETWEEN window_frame_bound K_AND window_frame_bound
    ;

window_frame_bound
    : window_frame_preceding
    | window_frame_following
    ;

window_frame_preceding
    : K_UNBOUNDED K_PRECEDING
    | DECIMAL K_PRECEDING
    | K_CURRENT K_ROW
    ;

window_frame_following
    : K_UNBOUNDED K_FOLLOWING
    | DECIMAL K_FOLLOWING
    ;

full_table_name
    : (server=id '.' database=id '.' schema=id '.' | database=id '.' schema=id? '.' | schema=id '.')? table=id
    ;

table_name
    : (database=id '.' schema=id? '.' | schema=id '.')? table_name_ref
    ;

table_name_new
    : id
    ;

table_name_ref
    : id
    ;

view_name
    : (schema=id '.')? view=id
    ;

func_proc_name
    : (database=id '.' schema=id? '.' | schema=id '.')? procedure=id
    ;

ddl_object
    : full_table_name
    | variable_tbl_source
    ;

full_column_name
    : (table_name '.')? column_name
    ;

column_name_list
    : column_name (',' column_name)*
    ;

column_list_cte
    : '(' column_name_new (',' column_name_new)* ')'
    ;

column_name
    : id
    ;

column_name_new
    : id
    ;

cursor_name_def
    : id
    | LOCAL_ID
    ;

cursor_name_ref
    : id
    | LOCAL_ID
    ;

on_off
    : K_ON
    | K_OFF
    ;

clustered
    : K_CLUSTERED
    | K_NONCLUSTERED
    ;

null_notnull
    : K_NOT? K_NULL
    ;

data_type
    : id ('(' (DECIMAL | K_MAX) (',' DECIMAL)? ')')?
    | K_DOUBLE K_PRECISION?
    ;

default_value
    : K_NULL
    | constant
    ;

constant
    : STRING
    | BINARY
    | number
    | sign? (REAL | FLOAT)
    | sign? '$' (DECIMAL | FLOAT)
    | PREPROCESSOR_BLOCK
    ;

number
    : sign? DECIMAL
    ;

sign
    : '+'
    | '-'
    ;

id
    : simple_id
    | DOUBLE_QUOTE_ID
    | SQUARE_BRACKET_ID
    ;

simple_id
    : ID
    | K_ABSOLUTE | K_APPLY | K_AUTO | K_AVG | K_BASE64 | K_BINARY_CHECKSUM
    | K_CALLER | K_CAST | K_CATCH | K_CHECKSUM | K_CHECKSUM_AGG | K_COMMITTED
    | K_CONCAT | K_COOKIE | K_COUNT | K_COUNT_BIG | K_DATEADD | K_DATEDIFF
    | K_DATENAME | K_DATEPART | K_DELAY | K_DELETED | K_DENSE_RANK | K_DISABLE
    | K_DYNAMIC | K_ENCRYPTION | K_FAST | K_FAST_FORWARD | K_FIRST | K_FOLLOWING
    | K_FORWARD_ONLY | K_FULLSCAN | K_GLOBAL | K_GROUPING | K_GROUPING_ID | K_HASH
    | K_INSENSITIVE | K_INSERTED | K_ISOLATION | K_KEEPFIXED | K_KEYSET | K_LAST
    | K_LEVEL | K_LOCAL | K_LOCK_ESCALATION | K_LOGIN | K_LOOP | K_MARK
    | K_MAX | K_MIN | K_MIN_ACTIVE_ROWVERSION | K_MODIFY | K_NEXT | K_NAME
    | K_NOCOUNT | K_NOEXPAND | K_NORECOMPUTE | K_NTILE | K_NUMBER | K_OFFSET
    | K_ONLY | K_OPTIMISTIC | K_OPTIMIZE | K_OUT | K_OUTPUT | K_OWNER
    | K_PARTITION | K_PATH | K_PRECEDING | K_PARSE | K_TRY_PARSE | K_PRIOR
    | K_RANGE | K_RANK | K_READONLY | K_READ_ONLY | K_RECOMPILE | K_RELATIVE
    | K_REMOTE | K_REPEATABLE | K_ROOT | K_ROW | K_ROWGUID | K_ROWS
    | K_ROW_NUMBER | K_SAMPLE | K_SCHEMABINDING | K_SCROLL | K_SCROLL_LOCKS | K_SELF
    | K_SERIALIZABLE | K_SNAPSHOT | K_SPATIAL_WINDOW_MAX_CELLS | K_STATIC | K_STATS_STREAM | K_STDEV
    | K_STDEVP | K_SUM | K_THROW | K_TIES | K_TIME | K_TRY
    | K_TYPE | K_TYPE_WARNING | K_UNBOUNDED | K_UNCOMMITTED | K_UNKNOWN | K_USING
    | K_VAR | K_VARP | K_VIEW_METADATA | K_WORK | K_XML | K_XMLNAMESPACES
    ;

comparison_operator
    : '=' | '>' | '<' | '<' '=' | '>' '=' | '<' '>' | '!' '=' | '!' '>' | '!' '<'
    ;

assignment_operator
    : '+=' | '-=' | '*=' | '/=' | '%=' | '&=' | '^=' | '|='
    ;

// Lexer: keywords (the reserved ones, then the others), in the token order of tsqlLexer.

K_ADD: 'ADD' ;
K_ALL: 'ALL' ;
K_ALTER: 'ALTER' ;
K_AND: 'AND' ;
K_ANY: 'ANY' ;
K_AS: 'AS' ;
K_ASC: 'ASC' ;
K_AUTHORIZATION: 'AUTHORIZATION' ;
K_BACKUP: 'BACKUP' ;
K_BEGIN: 'BEGIN' ;
K_BETWEEN: 'BETWEEN' ;
K_BREAK: 'BREAK' ;
K_BROWSE: 'BROWSE' ;
K_BULK: 'BULK' ;
K_BY: 'BY' ;
K_CASCADE: 'CASCADE' ;
K_CASE: 'CASE' ;
K_CHANGETABLE: 'CHANGETABLE' ;
K_CHANGES: 'CHANGES' ;
K_CHECK: 'CHECK' ;
K_CHECKPOINT: 'CHECKPOINT' ;
K_CLOSE: 'CLOSE' ;
K_CLUSTERED: 'CLUSTERED' ;
K_COALESCE: 'COALESCE' ;
K_COLLATE: 'COLLATE' ;
K_COLUMN: 'COLUMN' ;
K_COMMIT: 'COMMIT' ;
K_COMPUTE: 'COMPUTE' ;
K_CONSTRAINT: 'CONSTRAINT' ;
K_CONTAINS: 'CONTAINS' ;
K_CONTAINSTABLE: 'CONTAINSTABLE' ;
K_CONTINUE: 'CONTINUE' ;
K_CONVERT: 'CONVERT' ;
K_CREATE: 'CREATE' ;
K_CROSS: 'CROSS' ;
K_CURRENT: 'CURRENT' ;
K_CURRENT_DATE: 'CURRENT_DATE' ;
K_CURRENT_TIME: 'CURRENT_TIME' ;
K_CURRENT_TIMESTAMP: 'CURRENT_TIMESTAMP' ;
K_CURRENT_USER: 'CURRENT_USER' ;
K_CURSOR: 'CURSOR' ;
K_DATABASE: 'DATABASE' ;
K_DBCC: 'DBCC' ;
K_DEALLOCATE: 'DEALLOCATE' ;
K_DECLARE: 'DECLARE' ;
K_DEFAULT: 'DEFAULT' ;
K_DELETE: 'DELETE' ;
K_DENY: 'DENY' ;
K_DESC: 'DESC' ;
K_DISK: 'DISK' ;
K_DISTINCT: 'DISTINCT' ;
K_DISTRIBUTED: 'DISTRIBUTED' ;
K_DOUBLE: 'DOUBLE' ;
K_DROP: 'DROP' ;
K_DUMP: 'DUMP' ;
K_ELSE: 'ELSE' ;
K_END: 'END' ;
K_ERRLVL: 'ERRLVL' ;
K_ESCAPE: 'ESCAPE' ;
K_EXCEPT: 'EXCEPT' ;
K_EXEC: 'EXEC' ;
K_EXECUTE: 'EXECUTE' ;
K_EXISTS: 'EXISTS' ;
K_EXIT: 'EXIT' ;
K_EXTERNAL: 'EXTERNAL' ;
K_FETCH: 'FETCH' ;
K_FILE: 'FILE' ;
K_FILLFACTOR: 'FILLFACTOR' ;
K_FOR: 'FOR' ;
K_FORCESEEK: 'FORCESEEK' ;
K_FOREIGN: 'FOREIGN' ;
K_FREETEXT: 'FREETEXT' ;
K_FREETEXTTABLE: 'FREETEXTTABLE' ;
K_FROM: 'FROM' ;
K_FULL: 'FULL' ;
K_FUNCTION: 'FUNCTION' ;
K_GOTO: 'GOTO' ;
K_GRANT: 'GRANT' ;
K_GROUP: 'GROUP' ;
K_HAVING: 'HAVING' ;
K_IDENTITY: 'IDENTITY' ;
K_IDENTITYCOL: 'IDENTITYCOL' ;
K_IDENTITY_INSERT: 'IDENTITY_INSERT' ;
K_IF: 'IF' ;
K_IN: 'IN' ;
K_INDEX: 'INDEX' ;
K_INNER: 'INNER' ;
K_INSERT: 'INSERT' ;
K_INTERSECT: 'INTERSECT' ;
K_INTO: 'INTO' ;
K_IS: 'IS' ;
K_JOIN: 'JOIN' ;
K_KEY: 'KEY' ;
K_KILL: 'KILL' ;
K_LEFT: 'LEFT' ;
K_LIKE: 'LIKE' ;
K_LINENO: 'LINENO' ;
K_LOAD: 'LOAD' ;
K_MERGE: 'MERGE' ;
K_NATIONAL: 'NATIONAL' ;
K_NOCHECK: 'NOCHECK' ;
K_NONCLUSTERED: 'NONCLUSTERED' ;
K_NOT: 'NOT' ;
K_NULL: 'NULL' ;
K_NULLIF: 'NULLIF' ;
K_OF: 'OF' ;
K_OFF: 'OFF' ;
K_OFFSETS: 'OFFSETS' ;
K_ON: 'ON' ;
K_OPEN: 'OPEN' ;
K_OPENDATASOURCE: 'OPENDATASOURCE' ;
K_OPENQUERY: 'OPENQUERY' ;
K_OPENROWSET: 'OPENROWSET' ;
K_OPENXML: 'OPENXML' ;
K_OPTION: 'OPTION' ;
K_OR: 'OR' ;
K_ORDER: 'ORDER' ;
K_OUTER: 'OUTER' ;
K_OVER: 'OVER' ;
K_PERCENT: 'PERCENT' ;
K_PIVOT: 'PIVOT' ;
K_PLAN: 'PLAN' ;
K_PRECISION: 'PRECISION' ;
K_PRIMARY: 'PRIMARY' ;
K_PRINT: 'PRINT' ;
K_PROC: 'PROC' ;
K_PROCEDURE: 'PROCEDURE' ;
K_PUBLIC: 'PUBLIC' ;
K_RAISERROR: 'RAISERROR' ;
K_READ: 'READ' ;
K_READTEXT: 'READTEXT' ;
K_RECONFIGURE: 'RECONFIGURE' ;
K_REFERENCES: 'REFERENCES' ;
K_REPLICATION: 'REPLICATION' ;
K_RESTORE: 'RESTORE' ;
K_RESTRICT: 'RESTRICT' ;
K_RETURN: 'RETURN' ;
K_REVERT: 'REVERT' ;
K_REVOKE: 'REVOKE' ;
K_RIGHT: 'RIGHT' ;
K_ROLLBACK: 'ROLLBACK' ;
K_ROWCOUNT: 'ROWCOUNT' ;
K_ROWGUIDCOL: 'ROWGUIDCOL' ;
K_RULE: 'RULE' ;
K_SAVE: 'SAVE' ;
K_SCHEMA: 'SCHEMA' ;
K_SECURITYAUDIT: 'SECURITYAUDIT' ;
K_SELECT: 'SELECT' ;
K_SEMANTICKEYPHRASETABLE: 'SEMANTICKEYPHRASETABLE' ;
K_SEMANTICSIMILARITYDETAILSTABLE: 'SEMANTICSIMILARITYDETAILSTABLE' ;
K_SEMANTICSIMILARITYTABLE: 'SEMANTICSIMILARITYTABLE' ;
K_SESSION_USER: 'SESSION_USER' ;
K_SET: 'SET' ;
K_SETUSER: 'SETUSER' ;
K_SHUTDOWN: 'SHUTDOWN' ;
K_SOME: 'SOME' ;
K_STATISTICS: 'STATISTICS' ;
K_SYSTEM_USER: 'SYSTEM_USER' ;
K_TABLE: 'TABLE' ;
K_TABLESAMPLE: 'TABLESAMPLE' ;
K_TEXTSIZE: 'TEXTSIZE' ;
K_THEN: 'THEN' ;
K_TO: 'TO' ;
K_TOP: 'TOP' ;
K_TRAN: 'TRAN' ;
K_TRANSACTION: 'TRANSACTION' ;
K_TRIGGER: 'TRIGGER' ;
K_TRUNCATE: 'TRUNCATE' ;
K_TRY_CONVERT: 'TRY_CONVERT' ;
K_TSEQUAL: 'TSEQUAL' ;
K_UNION: 'UNION' ;
K_UNIQUE: 'UNIQUE' ;
K_UNPIVOT: 'UNPIVOT' ;
K_UPDATE: 'UPDATE' ;
K_UPDATETEXT: 'UPDATETEXT' ;
K_USE: 'USE' ;
K_USER: 'USER' ;
K_VALUES: 'VALUES' ;
K_VARYING: 'VARYING' ;
K_VIEW: 'VIEW' ;
K_WAITFOR: 'WAITFOR' ;
K_WHEN: 'WHEN' ;
K_WHERE: 'WHERE' ;
K_WHILE: 'WHILE' ;
K_WITH: 'WITH' ;
K_WITHIN: 'WITHIN' ;
K_WRITETEXT: 'WRITETEXT' ;
K_ABSOLUTE: 'ABSOLUTE' ;
K_APPLY: 'APPLY' ;
K_AUTO: 'AUTO' ;
K_AVG: 'AVG' ;
K_BASE64: 'BASE64' ;
K_BINARY_CHECKSUM: 'BINARY_CHECKSUM' ;
K_CALLER: 'CALLER' ;
K_CAST: 'CAST' ;
K_CATCH: 'CATCH' ;
K_CHECKSUM: 'CHECKSUM' ;
K_CHECKSUM_AGG: 'CHECKSUM_AGG' ;
K_COMMITTED: 'COMMITTED' ;
K_CONCAT: 'CONCAT' ;
K_COOKIE: 'COOKIE' ;
K_COUNT: 'COUNT' ;
K_COUNT_BIG: 'COUNT_BIG' ;
K_DATEADD: 'DATEADD' ;
K_DATEDIFF: 'DATEDIFF' ;
K_DATENAME: 'DATENAME' ;
K_DATEPART: 'DATEPART' ;
K_DELAY: 'DELAY' ;
K_DELETED: 'DELETED' ;
K_DENSE_RANK: 'DENSE_RANK' ;
K_DISABLE: 'DISABLE' ;
K_DYNAMIC: 'DYNAMIC' ;
K_ENCRYPTION: 'ENCRYPTION' ;
K_FAST: 'FAST' ;
K_FAST_FORWARD: 'FAST_FORWARD' ;
K_FIRST: 'FIRST' ;
K_FOLLOWING: 'FOLLOWING' ;
K_FORWARD_ONLY: 'FORWARD_ONLY' ;
K_FULLSCAN: 'FULLSCAN' ;
K_GLOBAL: 'GLOBAL' ;
K_GO: 'GO' ;
K_GROUPING: 'GROUPING' ;
K_GROUPING_ID: 'GROUPING_ID' ;
K_HASH: 'HASH' ;
K_INSENSITIVE: 'INSENSITIVE' ;
K_INSERTED: 'INSERTED' ;
K_ISOLATION: 'ISOLATION' ;
K_KEEPFIXED: 'KEEPFIXED' ;
K_KEYSET: 'KEYSET' ;
K_LAST: 'LAST' ;
K_LEVEL: 'LEVEL' ;
K_LOCAL: 'LOCAL' ;
K_LOCK_ESCALATION: 'LOCK_ESCALATION' ;
K_LOGIN: 'LOGIN' ;
K_LOOP: 'LOOP' ;
K_MARK: 'MARK' ;
K_MAX: 'MAX' ;
K_MIN: 'MIN' ;
K_MIN_ACTIVE_ROWVERSION: 'MIN_ACTIVE_ROWVERSION' ;
K_MODIFY: 'MODIFY' ;
K_NEXT: 'NEXT' ;
K_NAME: 'NAME' ;
K_NOCOUNT: 'NOCOUNT' ;
K_NOEXPAND: 'NOEXPAND' ;
K_NORECOMPUTE: 'NORECOMPUTE' ;
K_NTILE: 'NTILE' ;
K_NUMBER: 'NUMBER' ;
K_OFFSET: 'OFFSET' ;
K_ONLY: 'ONLY' ;
K_OPTIMISTIC: 'OPTIMISTIC' ;
K_OPTIMIZE: 'OPTIMIZE' ;
K_OUT: 'OUT' ;
K_OUTPUT: 'OUTPUT' ;
K_OWNER: 'OWNER' ;
K_PARTITION: 'PARTITION' ;
K_PATH: 'PATH' ;
K_PRECEDING: 'PRECEDING' ;
K_PARSE: 'PARSE' ;
K_TRY_PARSE: 'TRY_PARSE' ;
K_PRIOR: 'PRIOR' ;
K_RANGE: 'RANGE' ;
K_RANK: 'RANK' ;
K_READONLY: 'READONLY' ;
K_READ_ONLY: 'READ_ONLY' ;
K_RECOMPILE: 'RECOMPILE' ;
K_RELATIVE: 'RELATIVE' ;
K_REMOTE: 'REMOTE' ;
K_REPEATABLE: 'REPEATABLE' ;
K_ROOT: 'ROOT' ;
K_ROW: 'ROW' ;
K_ROWGUID: 'ROWGUID' ;
K_ROWS: 'ROWS' ;
K_ROW_NUMBER: 'ROW_NUMBER' ;
K_SAMPLE: 'SAMPLE' ;
K_SCHEMABINDING: 'SCHEMABINDING' ;
K_SCROLL: 'SCROLL' ;
K_SCROLL_LOCKS: 'SCROLL_LOCKS' ;
K_SELF: 'SELF' ;
K_SERIALIZABLE: 'SERIALIZABLE' ;
K_SNAPSHOT: 'SNAPSHOT' ;
K_SPATIAL_WINDOW_MAX_CELLS: 'SPATIAL_WINDOW_MAX_CELLS' ;
K_STATIC: 'STATIC' ;
K_STATS_STREAM: 'STATS_STREAM' ;
K_STDEV: 'STDEV' ;
K_STDEVP: 'STDEVP' ;
K_SUM: 'SUM' ;
K_THROW: 'THROW' ;
K_TIES: 'TIES' ;
K_TIME: 'TIME' ;
K_TRY: 'TRY' ;
K_TYPE: 'TYPE' ;
K_TYPE_WARNING: 'TYPE_WARNING' ;
K_UNBOUNDED: 'UNBOUNDED' ;
K_UNCOMMITTED: 'UNCOMMITTED' ;
K_UNKNOWN: 'UNKNOWN' ;
K_USING: 'USING' ;
K_VAR: 'VAR' ;
K_VARP: 'VARP' ;
K_VIEW_METADATA: 'VIEW_METADATA' ;
K_WORK: 'WORK' ;
K_XML: 'XML' ;
K_XMLNAMESPACES: 'XMLNAMESPACES' ;
K_DOLLAR_ACTION: '$ACTION' ;

SPACE:              [ \t\r\n]+ -> skip;
COMMENT:            '/*' .*? ('*/' | EOF) -> channel(HIDDEN);
LINE_COMMENT:       '--' ~[\r\n]* '\r'? '\n'? -> channel(HIDDEN);

DOUBLE_QUOTE_ID:    '"' ('""' | ~'"')* '"';
SQUARE_BRACKET_ID:  '[' (']]' | ~']')* ']';
DECIMAL:            DEC_DIGIT+;
ID:                 [A-Z_#\u00C0-\u1FFF\u3040-\uFEFF] ([A-Z0-9_#$@\u00C0-\u1FFF\u3040-\uFEFF] | FULLWIDTH_SOLIDUS | REVERSE_SOLIDUS | BOX_HORIZONTAL)*;
LOCAL_ID:           '@' [A-Z0-9_#$@\u00C0-\u1FFF\u3040-\uFEFF]*;
STRING:             'N'? QUOTE_S (~'\'' | QUOTE_S QUOTE_S)* QUOTE_S;
BINARY:             '0X' HEX_DIGIT*;
FLOAT:              DEC_DOT_DEC;
REAL:               (DECIMAL | DEC_DOT_DEC) ('E' [+-]? DEC_DIGIT+);
PREPROCESSOR_BLOCK: '{' ('"' ~'"'* '"' | ~[}"])* '}';

EQUAL:              '=';
GREATER:            '>';
LESS:               '<';
EXCLAMATION:        '!';

PLUS_ASSIGN:        '+=';
MINUS_ASSIGN:       '-=';
MULT_ASSIGN:        '*=';
DIV_ASSIGN:         '/=';
MOD_ASSIGN:         '%=';
AND_ASSIGN:         '&=';
XOR_ASSIGN:         '^=';
OR_ASSIGN:          '|=';

DOT:                '.';
UNDERLINE:          '_';
AT:                 '@';
SHARP:              '#';
DOLLAR:             '$';
LR_BRACKET:         '(';
RR_BRACKET:         ')';
LS_BRACKET:         '[';
RS_BRACKET:         ']';
COMMA:              ',';
SEMI:               ';';
COLON:              ':';
STAR:               '*';
DIVIDE:             '/';
MODULE:             '%';
PLUS:               '+';
MINUS:              '-';
BIT_NOT:            '~';
BIT_OR:             '|';
BIT_AND:            '&';
BIT_XOR:            '^';

fragment DEC_DOT_DEC:       (DEC_DIGIT+ '.' DEC_DIGIT+ | DEC_DIGIT+ '.' | '.' DEC_DIGIT+);
fragment HEX_DIGIT:         [0-9A-F];
fragment DEC_DIGIT:         [0-9];
fragment FULLWIDTH_SOLIDUS: '\uFF0F';
fragment REVERSE_SOLIDUS:   '\\';
fragment QUOTE_S:           '\'';
fragment BOX_HORIZONTAL:    '\u2500';
