namespace RalneRa.Lang.MsSql.Listeners {
using System;
using Antlr4.Runtime.Misc;
using IErrorNode = Antlr4.Runtime.Tree.IErrorNode;
using ITerminalNode = Antlr4.Runtime.Tree.ITerminalNode;

/// <summary>
/// This class provides an empty implementation of <see cref="ItsqlListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class tsqlBaseListener : ItsqlListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.tsql_file"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTsql_file([NotNull] tsqlParser.Tsql_fileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.tsql_file"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTsql_file([NotNull] tsqlParser.Tsql_fileContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.sql_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSql_clause([NotNull] tsqlParser.Sql_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.sql_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSql_clause([NotNull] tsqlParser.Sql_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.dml_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDml_clause([NotNull] tsqlParser.Dml_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.dml_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDml_clause([NotNull] tsqlParser.Dml_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.ddl_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDdl_clause([NotNull] tsqlParser.Ddl_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.ddl_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDdl_clause([NotNull] tsqlParser.Ddl_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.begin_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBegin_statement([NotNull] tsqlParser.Begin_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.begin_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBegin_statement([NotNull] tsqlParser.Begin_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.break_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBreak_statement([NotNull] tsqlParser.Break_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.break_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBreak_statement([NotNull] tsqlParser.Break_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.continue_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterContinue_statement([NotNull] tsqlParser.Continue_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.continue_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitContinue_statement([NotNull] tsqlParser.Continue_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.goto_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGoto_statement([NotNull] tsqlParser.Goto_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.goto_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGoto_statement([NotNull] tsqlParser.Goto_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.if_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIf_statement([NotNull] tsqlParser.If_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.if_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIf_statement([NotNull] tsqlParser.If_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.return_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterReturn_statement([NotNull] tsqlParser.Return_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.return_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitReturn_statement([NotNull] tsqlParser.Return_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.throw_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterThrow_statement([NotNull] tsqlParser.Throw_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.throw_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitThrow_statement([NotNull] tsqlParser.Throw_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.try_catch_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTry_catch_statement([NotNull] tsqlParser.Try_catch_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.try_catch_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTry_catch_statement([NotNull] tsqlParser.Try_catch_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.waitfor_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWaitfor_statement([NotNull] tsqlParser.Waitfor_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.waitfor_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWaitfor_statement([NotNull] tsqlParser.Waitfor_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.while_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWhile_statement([NotNull] tsqlParser.While_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.while_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWhile_statement([NotNull] tsqlParser.While_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.print_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPrint_statement([NotNull] tsqlParser.Print_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.print_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPrint_statement([NotNull] tsqlParser.Print_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.raiseerror_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRaiseerror_statement([NotNull] tsqlParser.Raiseerror_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.raiseerror_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRaiseerror_statement([NotNull] tsqlParser.Raiseerror_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.another_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAnother_statement([NotNull] tsqlParser.Another_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.another_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAnother_statement([NotNull] tsqlParser.Another_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.delete_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDelete_statement([NotNull] tsqlParser.Delete_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.delete_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDelete_statement([NotNull] tsqlParser.Delete_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.insert_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInsert_statement([NotNull] tsqlParser.Insert_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.insert_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInsert_statement([NotNull] tsqlParser.Insert_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.select_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_statement([NotNull] tsqlParser.Select_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.select_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_statement([NotNull] tsqlParser.Select_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.update_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUpdate_statement([NotNull] tsqlParser.Update_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.update_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUpdate_statement([NotNull] tsqlParser.Update_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.output_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutput_clause([NotNull] tsqlParser.Output_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.output_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutput_clause([NotNull] tsqlParser.Output_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.output_dml_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutput_dml_list_elem([NotNull] tsqlParser.Output_dml_list_elemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.output_dml_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutput_dml_list_elem([NotNull] tsqlParser.Output_dml_list_elemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.output_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutput_column_name([NotNull] tsqlParser.Output_column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.output_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutput_column_name([NotNull] tsqlParser.Output_column_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.create_index"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreate_index([NotNull] tsqlParser.Create_indexContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.create_index"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreate_index([NotNull] tsqlParser.Create_indexContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.create_procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreate_procedure([NotNull] tsqlParser.Create_procedureContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.create_procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreate_procedure([NotNull] tsqlParser.Create_procedureContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.procedure_param"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedure_param([NotNull] tsqlParser.Procedure_paramContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.procedure_param"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedure_param([NotNull] tsqlParser.Procedure_paramContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.procedure_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProcedure_option([NotNull] tsqlParser.Procedure_optionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.procedure_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProcedure_option([NotNull] tsqlParser.Procedure_optionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.create_statistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreate_statistics([NotNull] tsqlParser.Create_statisticsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.create_statistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreate_statistics([NotNull] tsqlParser.Create_statisticsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.create_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreate_table([NotNull] tsqlParser.Create_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.create_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreate_table([NotNull] tsqlParser.Create_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.create_view"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreate_view([NotNull] tsqlParser.Create_viewContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.create_view"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreate_view([NotNull] tsqlParser.Create_viewContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.view_attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterView_attribute([NotNull] tsqlParser.View_attributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.view_attribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitView_attribute([NotNull] tsqlParser.View_attributeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.alter_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAlter_table([NotNull] tsqlParser.Alter_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.alter_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAlter_table([NotNull] tsqlParser.Alter_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.alter_database"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAlter_database([NotNull] tsqlParser.Alter_databaseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.alter_database"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAlter_database([NotNull] tsqlParser.Alter_databaseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.database_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDatabase_option([NotNull] tsqlParser.Database_optionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.database_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDatabase_option([NotNull] tsqlParser.Database_optionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.drop_index"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDrop_index([NotNull] tsqlParser.Drop_indexContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.drop_index"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDrop_index([NotNull] tsqlParser.Drop_indexContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.drop_procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDrop_procedure([NotNull] tsqlParser.Drop_procedureContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.drop_procedure"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDrop_procedure([NotNull] tsqlParser.Drop_procedureContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.drop_statistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDrop_statistics([NotNull] tsqlParser.Drop_statisticsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.drop_statistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDrop_statistics([NotNull] tsqlParser.Drop_statisticsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.drop_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDrop_table([NotNull] tsqlParser.Drop_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.drop_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDrop_table([NotNull] tsqlParser.Drop_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.drop_view"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDrop_view([NotNull] tsqlParser.Drop_viewContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.drop_view"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDrop_view([NotNull] tsqlParser.Drop_viewContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.rowset_function_limited"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRowset_function_limited([NotNull] tsqlParser.Rowset_function_limitedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.rowset_function_limited"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRowset_function_limited([NotNull] tsqlParser.Rowset_function_limitedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.openquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOpenquery([NotNull] tsqlParser.OpenqueryContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.openquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOpenquery([NotNull] tsqlParser.OpenqueryContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.opendatasource"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOpendatasource([NotNull] tsqlParser.OpendatasourceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.opendatasource"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOpendatasource([NotNull] tsqlParser.OpendatasourceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.declare_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclare_statement([NotNull] tsqlParser.Declare_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.declare_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclare_statement([NotNull] tsqlParser.Declare_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.cursor_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCursor_statement([NotNull] tsqlParser.Cursor_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.cursor_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCursor_statement([NotNull] tsqlParser.Cursor_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.execute_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExecute_statement([NotNull] tsqlParser.Execute_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.execute_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExecute_statement([NotNull] tsqlParser.Execute_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.execute_statement_arg"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExecute_statement_arg([NotNull] tsqlParser.Execute_statement_argContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.execute_statement_arg"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExecute_statement_arg([NotNull] tsqlParser.Execute_statement_argContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.execute_var_string"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExecute_var_string([NotNull] tsqlParser.Execute_var_stringContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.execute_var_string"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExecute_var_string([NotNull] tsqlParser.Execute_var_stringContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.security_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSecurity_statement([NotNull] tsqlParser.Security_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.security_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSecurity_statement([NotNull] tsqlParser.Security_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.set_statment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSet_statment([NotNull] tsqlParser.Set_statmentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.set_statment"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSet_statment([NotNull] tsqlParser.Set_statmentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.transaction_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTransaction_statement([NotNull] tsqlParser.Transaction_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.transaction_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTransaction_statement([NotNull] tsqlParser.Transaction_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.use_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_statement([NotNull] tsqlParser.Use_statementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.use_statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_statement([NotNull] tsqlParser.Use_statementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.execute_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExecute_clause([NotNull] tsqlParser.Execute_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.execute_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExecute_clause([NotNull] tsqlParser.Execute_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.declare_local"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclare_local([NotNull] tsqlParser.Declare_localContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.declare_local"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclare_local([NotNull] tsqlParser.Declare_localContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.variable_tbl_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable_tbl_source([NotNull] tsqlParser.Variable_tbl_sourceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.variable_tbl_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable_tbl_source([NotNull] tsqlParser.Variable_tbl_sourceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.variable_tbl_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable_tbl_def([NotNull] tsqlParser.Variable_tbl_defContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.variable_tbl_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable_tbl_def([NotNull] tsqlParser.Variable_tbl_defContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.variable_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable_def([NotNull] tsqlParser.Variable_defContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.variable_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable_def([NotNull] tsqlParser.Variable_defContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.variable_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariable_ref([NotNull] tsqlParser.Variable_refContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.variable_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariable_ref([NotNull] tsqlParser.Variable_refContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_type_definition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_type_definition([NotNull] tsqlParser.Table_type_definitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_type_definition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_type_definition([NotNull] tsqlParser.Table_type_definitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_def_table_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_def_table_constraint([NotNull] tsqlParser.Column_def_table_constraintContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_def_table_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_def_table_constraint([NotNull] tsqlParser.Column_def_table_constraintContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_definition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_definition([NotNull] tsqlParser.Column_definitionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_definition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_definition([NotNull] tsqlParser.Column_definitionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_constraint([NotNull] tsqlParser.Column_constraintContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_constraint([NotNull] tsqlParser.Column_constraintContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_constraint([NotNull] tsqlParser.Table_constraintContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_constraint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_constraint([NotNull] tsqlParser.Table_constraintContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.index_options"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndex_options([NotNull] tsqlParser.Index_optionsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.index_options"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndex_options([NotNull] tsqlParser.Index_optionsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.index_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndex_option([NotNull] tsqlParser.Index_optionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.index_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndex_option([NotNull] tsqlParser.Index_optionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.declare_cursor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclare_cursor([NotNull] tsqlParser.Declare_cursorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.declare_cursor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclare_cursor([NotNull] tsqlParser.Declare_cursorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.declare_set_cursor_common"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeclare_set_cursor_common([NotNull] tsqlParser.Declare_set_cursor_commonContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.declare_set_cursor_common"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeclare_set_cursor_common([NotNull] tsqlParser.Declare_set_cursor_commonContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.fetch_cursor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFetch_cursor([NotNull] tsqlParser.Fetch_cursorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.fetch_cursor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFetch_cursor([NotNull] tsqlParser.Fetch_cursorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.set_special"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSet_special([NotNull] tsqlParser.Set_specialContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.set_special"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSet_special([NotNull] tsqlParser.Set_specialContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression([NotNull] tsqlParser.ExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression([NotNull] tsqlParser.ExpressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.constant_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConstant_expression([NotNull] tsqlParser.Constant_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.constant_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConstant_expression([NotNull] tsqlParser.Constant_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.subquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSubquery([NotNull] tsqlParser.SubqueryContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.subquery"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSubquery([NotNull] tsqlParser.SubqueryContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.dml_table_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDml_table_source([NotNull] tsqlParser.Dml_table_sourceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.dml_table_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDml_table_source([NotNull] tsqlParser.Dml_table_sourceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.with_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWith_expression([NotNull] tsqlParser.With_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.with_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWith_expression([NotNull] tsqlParser.With_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.common_table_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCommon_table_expression([NotNull] tsqlParser.Common_table_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.common_table_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCommon_table_expression([NotNull] tsqlParser.Common_table_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.update_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUpdate_elem([NotNull] tsqlParser.Update_elemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.update_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUpdate_elem([NotNull] tsqlParser.Update_elemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.search_condition_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSearch_condition_list([NotNull] tsqlParser.Search_condition_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.search_condition_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSearch_condition_list([NotNull] tsqlParser.Search_condition_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.search_condition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSearch_condition([NotNull] tsqlParser.Search_conditionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.search_condition"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSearch_condition([NotNull] tsqlParser.Search_conditionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.search_condition_or"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSearch_condition_or([NotNull] tsqlParser.Search_condition_orContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.search_condition_or"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSearch_condition_or([NotNull] tsqlParser.Search_condition_orContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.search_condition_not"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSearch_condition_not([NotNull] tsqlParser.Search_condition_notContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.search_condition_not"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSearch_condition_not([NotNull] tsqlParser.Search_condition_notContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.predicate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPredicate([NotNull] tsqlParser.PredicateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.predicate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPredicate([NotNull] tsqlParser.PredicateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.query_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterQuery_expression([NotNull] tsqlParser.Query_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.query_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitQuery_expression([NotNull] tsqlParser.Query_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.union"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnion([NotNull] tsqlParser.UnionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.union"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnion([NotNull] tsqlParser.UnionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.query_specification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterQuery_specification([NotNull] tsqlParser.Query_specificationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.query_specification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitQuery_specification([NotNull] tsqlParser.Query_specificationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.from_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFrom_clause([NotNull] tsqlParser.From_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.from_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFrom_clause([NotNull] tsqlParser.From_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.order_by_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrder_by_clause([NotNull] tsqlParser.Order_by_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.order_by_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrder_by_clause([NotNull] tsqlParser.Order_by_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.for_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFor_clause([NotNull] tsqlParser.For_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.for_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFor_clause([NotNull] tsqlParser.For_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.xml_common_directives"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXml_common_directives([NotNull] tsqlParser.Xml_common_directivesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.xml_common_directives"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXml_common_directives([NotNull] tsqlParser.Xml_common_directivesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.order_by_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrder_by_expression([NotNull] tsqlParser.Order_by_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.order_by_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrder_by_expression([NotNull] tsqlParser.Order_by_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.group_by_item"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroup_by_item([NotNull] tsqlParser.Group_by_itemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.group_by_item"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroup_by_item([NotNull] tsqlParser.Group_by_itemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.option_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOption_clause([NotNull] tsqlParser.Option_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.option_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOption_clause([NotNull] tsqlParser.Option_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOption([NotNull] tsqlParser.OptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOption([NotNull] tsqlParser.OptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.optimize_for_arg"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOptimize_for_arg([NotNull] tsqlParser.Optimize_for_argContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.optimize_for_arg"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOptimize_for_arg([NotNull] tsqlParser.Optimize_for_argContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.select_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_list([NotNull] tsqlParser.Select_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.select_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_list([NotNull] tsqlParser.Select_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.select_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelect_list_elem([NotNull] tsqlParser.Select_list_elemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.select_list_elem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelect_list_elem([NotNull] tsqlParser.Select_list_elemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.star"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStar([NotNull] tsqlParser.StarContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.star"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStar([NotNull] tsqlParser.StarContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.partition_by_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPartition_by_clause([NotNull] tsqlParser.Partition_by_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.partition_by_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPartition_by_clause([NotNull] tsqlParser.Partition_by_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_source([NotNull] tsqlParser.Table_sourceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_source"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_source([NotNull] tsqlParser.Table_sourceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_source_item_joined"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_source_item_joined([NotNull] tsqlParser.Table_source_item_joinedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_source_item_joined"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_source_item_joined([NotNull] tsqlParser.Table_source_item_joinedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_source_item"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_source_item([NotNull] tsqlParser.Table_source_itemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_source_item"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_source_item([NotNull] tsqlParser.Table_source_itemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.change_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterChange_table([NotNull] tsqlParser.Change_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.change_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitChange_table([NotNull] tsqlParser.Change_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.join_part"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterJoin_part([NotNull] tsqlParser.Join_partContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.join_part"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitJoin_part([NotNull] tsqlParser.Join_partContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_name_with_hint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name_with_hint([NotNull] tsqlParser.Table_name_with_hintContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_name_with_hint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name_with_hint([NotNull] tsqlParser.Table_name_with_hintContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.rowset_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRowset_function([NotNull] tsqlParser.Rowset_functionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.rowset_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRowset_function([NotNull] tsqlParser.Rowset_functionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.bulk_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBulk_option([NotNull] tsqlParser.Bulk_optionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.bulk_option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBulk_option([NotNull] tsqlParser.Bulk_optionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.derived_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDerived_table([NotNull] tsqlParser.Derived_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.derived_table"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDerived_table([NotNull] tsqlParser.Derived_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.function_call"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunction_call([NotNull] tsqlParser.Function_callContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.function_call"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunction_call([NotNull] tsqlParser.Function_callContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.datepart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDatepart([NotNull] tsqlParser.DatepartContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.datepart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDatepart([NotNull] tsqlParser.DatepartContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.as_table_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAs_table_alias([NotNull] tsqlParser.As_table_aliasContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.as_table_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAs_table_alias([NotNull] tsqlParser.As_table_aliasContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_alias([NotNull] tsqlParser.Table_aliasContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_alias([NotNull] tsqlParser.Table_aliasContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.with_table_hints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWith_table_hints([NotNull] tsqlParser.With_table_hintsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.with_table_hints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWith_table_hints([NotNull] tsqlParser.With_table_hintsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_hint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_hint([NotNull] tsqlParser.Table_hintContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_hint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_hint([NotNull] tsqlParser.Table_hintContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.index_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndex_column_name([NotNull] tsqlParser.Index_column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.index_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndex_column_name([NotNull] tsqlParser.Index_column_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.index_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndex_value([NotNull] tsqlParser.Index_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.index_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndex_value([NotNull] tsqlParser.Index_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_alias_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_alias_list([NotNull] tsqlParser.Column_alias_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_alias_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_alias_list([NotNull] tsqlParser.Column_alias_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_alias([NotNull] tsqlParser.Column_aliasContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_alias"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_alias([NotNull] tsqlParser.Column_aliasContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_value_constructor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_value_constructor([NotNull] tsqlParser.Table_value_constructorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_value_constructor"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_value_constructor([NotNull] tsqlParser.Table_value_constructorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.expression_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression_list([NotNull] tsqlParser.Expression_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.expression_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression_list([NotNull] tsqlParser.Expression_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.case_expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCase_expr([NotNull] tsqlParser.Case_exprContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.case_expr"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCase_expr([NotNull] tsqlParser.Case_exprContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.ranking_windowed_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRanking_windowed_function([NotNull] tsqlParser.Ranking_windowed_functionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.ranking_windowed_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRanking_windowed_function([NotNull] tsqlParser.Ranking_windowed_functionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.aggregate_windowed_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAggregate_windowed_function([NotNull] tsqlParser.Aggregate_windowed_functionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.aggregate_windowed_function"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAggregate_windowed_function([NotNull] tsqlParser.Aggregate_windowed_functionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.all_distinct_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAll_distinct_expression([NotNull] tsqlParser.All_distinct_expressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.all_distinct_expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAll_distinct_expression([NotNull] tsqlParser.All_distinct_expressionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.over_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOver_clause([NotNull] tsqlParser.Over_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.over_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOver_clause([NotNull] tsqlParser.Over_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.row_or_range_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRow_or_range_clause([NotNull] tsqlParser.Row_or_range_clauseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.row_or_range_clause"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRow_or_range_clause([NotNull] tsqlParser.Row_or_range_clauseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.window_frame_extent"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWindow_frame_extent([NotNull] tsqlParser.Window_frame_extentContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.window_frame_extent"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWindow_frame_extent([NotNull] tsqlParser.Window_frame_extentContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.window_frame_bound"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWindow_frame_bound([NotNull] tsqlParser.Window_frame_boundContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.window_frame_bound"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWindow_frame_bound([NotNull] tsqlParser.Window_frame_boundContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.window_frame_preceding"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWindow_frame_preceding([NotNull] tsqlParser.Window_frame_precedingContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.window_frame_preceding"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWindow_frame_preceding([NotNull] tsqlParser.Window_frame_precedingContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.window_frame_following"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWindow_frame_following([NotNull] tsqlParser.Window_frame_followingContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.window_frame_following"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWindow_frame_following([NotNull] tsqlParser.Window_frame_followingContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.full_table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFull_table_name([NotNull] tsqlParser.Full_table_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.full_table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFull_table_name([NotNull] tsqlParser.Full_table_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name([NotNull] tsqlParser.Table_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name([NotNull] tsqlParser.Table_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_name_new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name_new([NotNull] tsqlParser.Table_name_newContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_name_new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name_new([NotNull] tsqlParser.Table_name_newContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.table_name_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTable_name_ref([NotNull] tsqlParser.Table_name_refContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.table_name_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTable_name_ref([NotNull] tsqlParser.Table_name_refContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.view_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterView_name([NotNull] tsqlParser.View_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.view_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitView_name([NotNull] tsqlParser.View_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.func_proc_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunc_proc_name([NotNull] tsqlParser.Func_proc_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.func_proc_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunc_proc_name([NotNull] tsqlParser.Func_proc_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.ddl_object"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDdl_object([NotNull] tsqlParser.Ddl_objectContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.ddl_object"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDdl_object([NotNull] tsqlParser.Ddl_objectContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.full_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFull_column_name([NotNull] tsqlParser.Full_column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.full_column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFull_column_name([NotNull] tsqlParser.Full_column_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_name_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name_list([NotNull] tsqlParser.Column_name_listContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_name_list"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name_list([NotNull] tsqlParser.Column_name_listContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_list_cte"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_list_cte([NotNull] tsqlParser.Column_list_cteContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_list_cte"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_list_cte([NotNull] tsqlParser.Column_list_cteContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name([NotNull] tsqlParser.Column_nameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_name"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name([NotNull] tsqlParser.Column_nameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.column_name_new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterColumn_name_new([NotNull] tsqlParser.Column_name_newContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.column_name_new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitColumn_name_new([NotNull] tsqlParser.Column_name_newContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.cursor_name_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCursor_name_def([NotNull] tsqlParser.Cursor_name_defContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.cursor_name_def"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCursor_name_def([NotNull] tsqlParser.Cursor_name_defContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.cursor_name_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCursor_name_ref([NotNull] tsqlParser.Cursor_name_refContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.cursor_name_ref"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCursor_name_ref([NotNull] tsqlParser.Cursor_name_refContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.on_off"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOn_off([NotNull] tsqlParser.On_offContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.on_off"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOn_off([NotNull] tsqlParser.On_offContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.clustered"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterClustered([NotNull] tsqlParser.ClusteredContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.clustered"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitClustered([NotNull] tsqlParser.ClusteredContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.null_notnull"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNull_notnull([NotNull] tsqlParser.Null_notnullContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.null_notnull"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNull_notnull([NotNull] tsqlParser.Null_notnullContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.data_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterData_type([NotNull] tsqlParser.Data_typeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.data_type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitData_type([NotNull] tsqlParser.Data_typeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.default_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefault_value([NotNull] tsqlParser.Default_valueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.default_value"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefault_value([NotNull] tsqlParser.Default_valueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.constant"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConstant([NotNull] tsqlParser.ConstantContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.constant"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConstant([NotNull] tsqlParser.ConstantContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNumber([NotNull] tsqlParser.NumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.number"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNumber([NotNull] tsqlParser.NumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.sign"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSign([NotNull] tsqlParser.SignContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.sign"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSign([NotNull] tsqlParser.SignContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.id"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterId([NotNull] tsqlParser.IdContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.id"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitId([NotNull] tsqlParser.IdContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.simple_id"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSimple_id([NotNull] tsqlParser.Simple_idContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.simple_id"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSimple_id([NotNull] tsqlParser.Simple_idContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.comparison_operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterComparison_operator([NotNull] tsqlParser.Comparison_operatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.comparison_operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitComparison_operator([NotNull] tsqlParser.Comparison_operatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="tsqlParser.assignment_operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAssignment_operator([NotNull] tsqlParser.Assignment_operatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="tsqlParser.assignment_operator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAssignment_operator([NotNull] tsqlParser.Assignment_operatorContext context) { }

	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void EnterEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void ExitEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
} // namespace RalneRa.Lang.MsSql.Listeners
