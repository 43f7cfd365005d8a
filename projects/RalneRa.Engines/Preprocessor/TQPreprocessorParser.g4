parser grammar TQPreprocessorParser;

options { tokenVocab = TQPreprocessorLexer; }

root : trivia* (functionDeclaration | commandDeclaration | queryDeclaration)? (trivia | variableDecl)* section* EOF ;
trivia : WS | SINGLE_LINE_COMMENT | MULTILINE_COMMENT ;
queryDeclaration : PREPROCESSOR_BLOCK_OPEN (K_QUERY parameterList)? PREPROCESSOR_BLOCK_CLOSE ;
commandDeclaration : PREPROCESSOR_BLOCK_OPEN K_HANDLER LPAREN eventName (COMA eventName)* RPAREN PREPROCESSOR_BLOCK_CLOSE ;
eventName : IDENTIFIER ;
functionDeclaration : PREPROCESSOR_BLOCK_OPEN (K_FUNCTION | K_FUNCTIONH) routineName parameterList PREPROCESSOR_BLOCK_CLOSE ;
paramName : IDENTIFIER ;
parameterList : LPAREN (paramDef (COMA paramDef)*)? RPAREN ;
section : outputRef? code ;
outputRef : PREPROCESSOR_BLOCK_OPEN K_OUTPUT outputRefName outputOverwriteFlag? PREPROCESSOR_BLOCK_CLOSE ;
outputOverwriteFlag : EXCLM ;
outputRefName : IDENTIFIER OUTPUT_PRIORITY_MARKER? ;
code : (SINGLE_LINE_COMMENT | MULTILINE_COMMENT | BRACKETED | ESCAPED | STRING | WS | MISC | variableRef)+ ;
variableDecl : PREPROCESSOR_BLOCK_OPEN paramDef PREPROCESSOR_BLOCK_CLOSE ;
variableRef : PREPROCESSOR_BLOCK_OPEN EQ? IDENTIFIER (PIPE formatSpecifier)? PREPROCESSOR_BLOCK_CLOSE ;
formatSpecifier : PP_STRING ;
routineName : IDENTIFIER ;
paramDef : type paramName EQ literalValue ;
type : (TYPE | K_VAR)? ;
literalValue : NUMBER | PP_STRING | BOOL_VALUE ;
