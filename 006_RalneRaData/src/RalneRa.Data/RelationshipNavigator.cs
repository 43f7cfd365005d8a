/*
 * Resolves named relationships from a row to the matching rows of another table. The constructor
 * only prepares a lazy map keyed by source table name and property name. On the first
 * GetRelatedRows call, each relation in the data context becomes a LiveRelation whose column
 * numbers are already looked up, so later calls skip name lookups. GetRelatedRows then filters the
 * target table for rows whose key column equals the source row's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;
using FilterOperator = RalneRa.Data.FilterCriterion.Operator;

namespace RalneRa.Data
{
    public class RelationshipNavigator
    {
        private readonly IDataContext dataContext;

        public RelationshipNavigator(IDataContext dataContext)
        {
            this.dataContext = dataContext;
            // ToDictionary throws if two relations share the same source table and property name,
            // and that exception surfaces on the first navigation, not during construction.
            relations = new Lazy<Dictionary<Tuple<string, string>, LiveRelation>>(
                () => this.dataContext.Relations.ToDictionary(r => Tuple.Create(r.FromTable, r.PropertyName),
                    r =>
                    {
                        var fromTable = dataContext.GetTable(r.FromTable);
                        var toTable = dataContext.GetTable(r.ToTable);
                        return new LiveRelation(
                            fromTable.Columns.GetColumnNumber(r.FromColumn),
                            r.To,
                            toTable, 
                            toTable.Columns.GetColumnNumber(r.ToColumn));
                    })
            );
        }

        private Lazy<Dictionary<Tuple<string, string>, LiveRelation>> relations;

        public IEnumerable<ITabularRow> GetRelatedRows(ITabularRow row, string relationshipProperty)
        {
            // An unknown table and property pair throws KeyNotFoundException from the dictionary
            // indexer.
            var relation = relations.Value[Tuple.Create(row.Tabular.Name, relationshipProperty)];
            var value = row[relation.FromColumn];
            var targetRelation = relation.ToTable.Query(new[]
                    {new FilterCriterion(relation.ToColumn, value, FilterOperator.EqualTo)})
                .AsReadonly();
            // Only more than one match is rejected for a To.One relation, so zero matches return
            // an empty result.
            if (targetRelation.Count > 1 && relation.To == To.One) 
                throw new ApplicationException("Found multiple related rows but relation is expecting one.");
            return targetRelation;

        }

        private class LiveRelation
        {
            public LiveRelation(int fromColumn, To to, ITabular toTable, int toColumn)
            {
                this.FromColumn = fromColumn;
                this.To = to;
                this.ToTable = toTable;
                this.ToColumn = toColumn;
            }

            public int FromColumn { get; }
            public To To { get; }
            public ITabular ToTable { get; }
            public int ToColumn { get; }
        }
    }
}
