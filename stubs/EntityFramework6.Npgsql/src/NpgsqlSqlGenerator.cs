// Stand-in for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql, not served): turns EF's
// store command trees (queries, insert/update/delete and function import calls) into PostgreSQL SQL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Npgsql
{
    /// <summary>
    /// Writes PostgreSQL SQL for EF6 store command trees. Every relational node becomes a SELECT
    /// whose FROM holds its inputs; a node is merged into its input's SELECT when that keeps the
    /// meaning (a filter over a scan, a projection over a sort, ...) and wraps it as a derived
    /// table otherwise. Variables of the tree are bound to "shapes": the SQL expressions, in the
    /// current FROM scope, of each primitive member of the element they stand for.
    /// </summary>
    internal sealed class NpgsqlSqlGenerator
    {
        private static readonly Regex ConstantPattern = new Regex(@"^(\(?-?\d+(\.\d+)?\)?|E?'([^']|'')*'|TRUE|FALSE)$", RegexOptions.Compiled);

        private readonly bool _constantsAsParameters;
        private readonly List<NpgsqlParameter> _parameters = new List<NpgsqlParameter>();
        private readonly HashSet<string> _aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Shape> _variables = new Dictionary<string, Shape>();

        private NpgsqlSqlGenerator(bool constantsAsParameters)
        {
            _constantsAsParameters = constantsAsParameters;
        }

        /// <summary>
        /// Writes the SQL for a query or modification tree. With constantsAsParameters the
        /// constants of modification trees become parameters (returned in parameters); otherwise
        /// they are written as literals (as migrations need).
        /// </summary>
        public static string Generate(DbCommandTree tree, bool constantsAsParameters, out List<NpgsqlParameter> parameters)
        {
            var generator = new NpgsqlSqlGenerator(constantsAsParameters);
            string sql;
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                sql = generator.Query(query.Query);
            }
            else if (tree is DbInsertCommandTree)
            {
                sql = generator.Insert((DbInsertCommandTree)tree);
            }
            else if (tree is DbUpdateCommandTree)
            {
                sql = generator.Update((DbUpdateCommandTree)tree);
            }
            else if (tree is DbDeleteCommandTree)
            {
                sql = generator.Delete((DbDeleteCommandTree)tree);
            }
            else if (tree is DbFunctionCommandTree)
            {
                sql = Call((DbFunctionCommandTree)tree);
            }
            else
            {
                throw new NotSupportedException("The PostgreSQL provider stand-in does not support " + tree.GetType().Name + ".");
            }
            parameters = generator._parameters;
            return sql;
        }

        // ----- shapes and selects -----

        private abstract class Shape
        {
        }

        private sealed class Column : Shape
        {
            public Column(string sql)
            {
                Sql = sql;
            }

            public string Sql { get; }
        }

        private sealed class Record : Shape
        {
            public Record(List<KeyValuePair<string, Shape>> members)
            {
                Members = members;
            }

            public List<KeyValuePair<string, Shape>> Members { get; }

            public Shape Get(string name)
            {
                foreach (var member in Members)
                {
                    if (member.Key == name)
                    {
                        return member.Value;
                    }
                }
                throw new InvalidOperationException("No member " + name + " in the shape.");
            }
        }

        private sealed class Select
        {
            public string From;
            public bool FromIsJoin;
            public readonly List<string> Where = new List<string>();
            public List<string> GroupBy;
            public List<string> OrderBy;
            public bool Distinct;
            public string Limit;
            public string Offset;
            public Shape Shape;
            public bool Projected;

            public bool IsPlainFrom
            {
                get
                {
                    return From != null && Where.Count == 0 && GroupBy == null && OrderBy == null && !Distinct
                        && Limit == null && Offset == null && !Projected;
                }
            }
        }

        private sealed class Binding : IDisposable
        {
            private readonly Dictionary<string, Shape> _variables;
            private readonly string _name;
            private readonly Shape _previous;
            private readonly bool _hadPrevious;

            public Binding(Dictionary<string, Shape> variables, string name, Shape shape)
            {
                _variables = variables;
                _name = name;
                _hadPrevious = variables.TryGetValue(name, out _previous);
                variables[name] = shape;
            }

            public void Dispose()
            {
                if (_hadPrevious)
                {
                    _variables[_name] = _previous;
                }
                else
                {
                    _variables.Remove(_name);
                }
            }
        }

        private Binding Bind(string name, Shape shape)
        {
            return new Binding(_variables, name, shape);
        }

        private string NewAlias(string hint)
        {
            var name = string.IsNullOrEmpty(hint) ? "T" : hint;
            if (_aliases.Add(name))
            {
                return name;
            }
            for (var i = 1; ; i++)
            {
                var candidate = name + "_" + i.ToString(CultureInfo.InvariantCulture);
                if (_aliases.Add(candidate))
                {
                    return candidate;
                }
            }
        }

        private static string Q(string identifier)
        {
            return NpgsqlTypeNames.Quote(identifier);
        }

        private static List<KeyValuePair<string, string>> Flatten(Shape shape)
        {
            var list = new List<KeyValuePair<string, string>>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Flatten(shape, null, list, names);
            return list;
        }

        private static void Flatten(Shape shape, string name, List<KeyValuePair<string, string>> list, HashSet<string> names)
        {
            var column = shape as Column;
            if (column != null)
            {
                var baseName = name ?? "C" + (list.Count + 1).ToString(CultureInfo.InvariantCulture);
                var unique = baseName;
                for (var i = 1; !names.Add(unique); i++)
                {
                    unique = baseName + "_" + i.ToString(CultureInfo.InvariantCulture);
                }
                list.Add(new KeyValuePair<string, string>(unique, column.Sql));
                return;
            }
            foreach (var member in ((Record)shape).Members)
            {
                Flatten(member.Value, member.Key, list, names);
            }
        }

        private static Shape Remap(Shape shape, string alias, List<string> names, ref int index)
        {
            if (shape is Column)
            {
                return new Column(Q(alias) + "." + Q(names[index++]));
            }
            var members = new List<KeyValuePair<string, Shape>>();
            foreach (var member in ((Record)shape).Members)
            {
                members.Add(new KeyValuePair<string, Shape>(member.Key, Remap(member.Value, alias, names, ref index)));
            }
            return new Record(members);
        }

        private static string ToSql(Select s, List<string> names = null)
        {
            var columns = Flatten(s.Shape);
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct)
            {
                sb.Append("DISTINCT ");
            }
            if (columns.Count == 0)
            {
                sb.Append("1 AS \"C0\"");
            }
            for (var i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(columns[i].Value).Append(" AS ").Append(Q(names != null ? names[i] : columns[i].Key));
            }
            if (s.From != null)
            {
                sb.Append(" FROM ").Append(s.From);
            }
            if (s.Where.Count > 0)
            {
                sb.Append(" WHERE ").Append(string.Join(" AND ", s.Where));
            }
            if (s.GroupBy != null && s.GroupBy.Count > 0)
            {
                sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy));
            }
            if (s.OrderBy != null && s.OrderBy.Count > 0)
            {
                sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy));
            }
            if (s.Limit != null)
            {
                sb.Append(" LIMIT ").Append(s.Limit);
            }
            if (s.Offset != null)
            {
                sb.Append(" OFFSET ").Append(s.Offset);
            }
            return sb.ToString();
        }

        private Select Wrap(Select inner, string hint)
        {
            var names = Flatten(inner.Shape).Select(c => c.Key).ToList();
            var alias = NewAlias(hint);
            var index = 0;
            return new Select
            {
                From = "(" + ToSql(inner, names) + ") AS " + Q(alias),
                Shape = Remap(inner.Shape, alias, names, ref index),
            };
        }

        private static string Parenthesized(Select s)
        {
            return s.FromIsJoin ? "(" + s.From + ")" : s.From;
        }

        // ----- relational expressions -----

        private string Query(DbExpression query)
        {
            if (query.ResultType.EdmType is CollectionType)
            {
                return ToSql(Relation(query, null));
            }
            return "SELECT " + Scalar(query) + " AS \"C1\"";
        }

        private Select Input(DbExpressionBinding binding, Func<Select, bool> canMerge)
        {
            var s = Relation(binding.Expression, binding.VariableName);
            return canMerge(s) ? s : Wrap(s, binding.VariableName);
        }

        private Select FromItem(DbExpressionBinding binding)
        {
            var s = Relation(binding.Expression, binding.VariableName);
            return s.IsPlainFrom ? s : Wrap(s, binding.VariableName);
        }

        private Select Relation(DbExpression e, string hint)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    {
                        var set = ((DbScanExpression)e).Target;
                        var alias = NewAlias(hint ?? set.Name);
                        var members = new List<KeyValuePair<string, Shape>>();
                        foreach (var property in set.ElementType.Members.OfType<EdmProperty>())
                        {
                            members.Add(new KeyValuePair<string, Shape>(property.Name, new Column(Q(alias) + "." + Q(property.Name))));
                        }
                        return new Select { From = Table(set) + " AS " + Q(alias), Shape = new Record(members) };
                    }
                case DbExpressionKind.Filter:
                    {
                        var filter = (DbFilterExpression)e;
                        var s = Input(filter.Input, x => x.GroupBy == null && !x.Distinct && x.Limit == null && x.Offset == null);
                        using (Bind(filter.Input.VariableName, s.Shape))
                        {
                            s.Where.Add("(" + Scalar(filter.Predicate) + ")");
                        }
                        return s;
                    }
                case DbExpressionKind.Project:
                    {
                        var project = (DbProjectExpression)e;
                        var s = Input(project.Input, x => !x.Distinct);
                        using (Bind(project.Input.VariableName, s.Shape))
                        {
                            s.Shape = ShapeOf(project.Projection);
                        }
                        s.Projected = true;
                        return s;
                    }
                case DbExpressionKind.Sort:
                    {
                        var sort = (DbSortExpression)e;
                        var s = Input(sort.Input, x => x.Limit == null && x.Offset == null && !x.Distinct);
                        using (Bind(sort.Input.VariableName, s.Shape))
                        {
                            s.OrderBy = SortKeys(sort.SortOrder);
                        }
                        return s;
                    }
                case DbExpressionKind.Skip:
                    {
                        var skip = (DbSkipExpression)e;
                        var s = Input(skip.Input, x => x.Limit == null && x.Offset == null && !x.Distinct);
                        using (Bind(skip.Input.VariableName, s.Shape))
                        {
                            s.OrderBy = SortKeys(skip.SortOrder);
                        }
                        s.Offset = Scalar(skip.Count);
                        return s;
                    }
                case DbExpressionKind.Limit:
                    {
                        var limit = (DbLimitExpression)e;
                        var s = Relation(limit.Argument, hint);
                        if (s.Limit != null)
                        {
                            s = Wrap(s, hint);
                        }
                        s.Limit = Scalar(limit.Limit);
                        return s;
                    }
                case DbExpressionKind.Distinct:
                    {
                        var s = Relation(((DbDistinctExpression)e).Argument, hint);
                        if (s.Limit != null || s.Offset != null || s.OrderBy != null)
                        {
                            s = Wrap(s, hint);
                        }
                        s.Distinct = true;
                        return s;
                    }
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    {
                        var join = (DbJoinExpression)e;
                        var left = FromItem(join.Left);
                        var right = FromItem(join.Right);
                        string on;
                        using (Bind(join.Left.VariableName, left.Shape))
                        using (Bind(join.Right.VariableName, right.Shape))
                        {
                            on = Scalar(join.JoinCondition);
                        }
                        var keyword = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN "
                            : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                        return new Select
                        {
                            From = left.From + keyword + Parenthesized(right) + " ON " + on,
                            FromIsJoin = true,
                            Shape = new Record(new List<KeyValuePair<string, Shape>>
                            {
                                new KeyValuePair<string, Shape>(join.Left.VariableName, left.Shape),
                                new KeyValuePair<string, Shape>(join.Right.VariableName, right.Shape),
                            }),
                        };
                    }
                case DbExpressionKind.CrossJoin:
                    {
                        var cross = (DbCrossJoinExpression)e;
                        var froms = new List<string>();
                        var members = new List<KeyValuePair<string, Shape>>();
                        foreach (var input in cross.Inputs)
                        {
                            var item = FromItem(input);
                            froms.Add(froms.Count == 0 ? item.From : Parenthesized(item));
                            members.Add(new KeyValuePair<string, Shape>(input.VariableName, item.Shape));
                        }
                        return new Select { From = string.Join(" CROSS JOIN ", froms), FromIsJoin = true, Shape = new Record(members) };
                    }
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    {
                        var apply = (DbApplyExpression)e;
                        var left = FromItem(apply.Input);
                        Select right;
                        using (Bind(apply.Input.VariableName, left.Shape))
                        {
                            right = Wrap(Relation(apply.Apply.Expression, apply.Apply.VariableName), apply.Apply.VariableName);
                        }
                        var from = e.ExpressionKind == DbExpressionKind.CrossApply
                            ? left.From + " CROSS JOIN LATERAL " + right.From
                            : left.From + " LEFT JOIN LATERAL " + right.From + " ON TRUE";
                        return new Select
                        {
                            From = from,
                            FromIsJoin = true,
                            Shape = new Record(new List<KeyValuePair<string, Shape>>
                            {
                                new KeyValuePair<string, Shape>(apply.Input.VariableName, left.Shape),
                                new KeyValuePair<string, Shape>(apply.Apply.VariableName, right.Shape),
                            }),
                        };
                    }
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Except:
                case DbExpressionKind.Intersect:
                    {
                        var binary = (DbBinaryExpression)e;
                        var left = Relation(binary.Left, null);
                        var right = Relation(binary.Right, null);
                        var names = Flatten(left.Shape).Select(c => c.Key).ToList();
                        var op = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL "
                            : e.ExpressionKind == DbExpressionKind.Except ? " EXCEPT " : " INTERSECT ";
                        var alias = NewAlias(hint ?? e.ExpressionKind.ToString());
                        var index = 0;
                        return new Select
                        {
                            From = "((" + ToSql(left, names) + ")" + op + "(" + ToSql(right, names) + ")) AS " + Q(alias),
                            Shape = Remap(left.Shape, alias, names, ref index),
                        };
                    }
                case DbExpressionKind.NewInstance:
                    {
                        var newInstance = (DbNewInstanceExpression)e;
                        var elementType = ((CollectionType)e.ResultType.EdmType).TypeUsage;
                        var alias = NewAlias(hint ?? "Collection");
                        var rows = new List<string>();
                        List<string> names = null;
                        Shape first = null;
                        foreach (var argument in newInstance.Arguments)
                        {
                            var shape = ShapeOf(argument);
                            if (names == null)
                            {
                                first = shape;
                                names = Flatten(shape).Select(c => c.Key).ToList();
                            }
                            rows.Add(ToSql(new Select { Shape = shape }, names));
                        }
                        if (first == null)
                        {
                            first = new Column("CAST(NULL AS " + NpgsqlTypeNames.SqlType(elementType) + ")");
                            names = new List<string> { "C1" };
                            rows.Add(ToSql(new Select { Shape = first }, names) + " WHERE FALSE");
                        }
                        var index = 0;
                        return new Select
                        {
                            From = "(" + string.Join(" UNION ALL ", rows) + ") AS " + Q(alias),
                            Shape = Remap(first, alias, names, ref index),
                        };
                    }
                default:
                    throw new NotSupportedException("The PostgreSQL provider stand-in cannot use " + e.ExpressionKind + " as a relation.");
            }
        }

        private Select GroupBy(DbGroupByExpression groupBy)
        {
            var input = groupBy.Input;
            var s = Relation(input.Expression, input.VariableName);
            if (s.GroupBy != null || s.Distinct || s.Limit != null || s.Offset != null)
            {
                s = Wrap(s, input.VariableName);
            }
            s.OrderBy = null;
            var rowType = (RowType)((CollectionType)groupBy.ResultType.EdmType).TypeUsage.EdmType;
            var members = new List<KeyValuePair<string, Shape>>();
            var keys = new List<string>();
            using (Bind(input.VariableName, s.Shape))
            using (Bind(input.GroupVariableName, s.Shape))
            {
                var i = 0;
                foreach (var key in groupBy.Keys)
                {
                    var sql = Scalar(key);
                    keys.Add(ConstantPattern.IsMatch(sql) ? "(SELECT " + sql + ")" : sql);
                    members.Add(new KeyValuePair<string, Shape>(rowType.Properties[i++].Name, new Column(sql)));
                }
                foreach (var aggregate in groupBy.Aggregates)
                {
                    members.Add(new KeyValuePair<string, Shape>(rowType.Properties[i++].Name, new Column(Aggregate(aggregate))));
                }
            }
            s.GroupBy = keys;
            s.Shape = new Record(members);
            s.Projected = true;
            return s;
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = aggregate as DbFunctionAggregate;
            if (function == null)
            {
                throw new NotSupportedException("The PostgreSQL provider stand-in does not support group aggregates.");
            }
            var arguments = (function.Distinct ? "DISTINCT " : "") + string.Join(", ", function.Arguments.Select(Scalar));
            if (function.Function.NamespaceName != "Edm")
            {
                return function.Function.Name + "(" + arguments + ")";
            }
            var resultType = NpgsqlTypeNames.SqlType(function.ResultType);
            switch (function.Function.Name)
            {
                case "Count":
                    return "CAST(count(" + arguments + ") AS integer)";
                case "BigCount":
                    return "count(" + arguments + ")";
                case "Max":
                    return "max(" + arguments + ")";
                case "Min":
                    return "min(" + arguments + ")";
                case "Sum":
                    return "CAST(sum(" + arguments + ") AS " + resultType + ")";
                case "Avg":
                    return "CAST(avg(" + arguments + ") AS " + resultType + ")";
                case "StDev":
                    return "CAST(stddev_samp(" + arguments + ") AS " + resultType + ")";
                case "StDevP":
                    return "CAST(stddev_pop(" + arguments + ") AS " + resultType + ")";
                case "Var":
                    return "CAST(var_samp(" + arguments + ") AS " + resultType + ")";
                case "VarP":
                    return "CAST(var_pop(" + arguments + ") AS " + resultType + ")";
                default:
                    throw new NotSupportedException("The PostgreSQL provider stand-in does not support the aggregate " + function.Function.Name + ".");
            }
        }

        private List<string> SortKeys(IList<DbSortClause> clauses)
        {
            var keys = new List<string>();
            foreach (var clause in clauses)
            {
                var sql = Scalar(clause.Expression);
                if (!ConstantPattern.IsMatch(sql))
                {
                    keys.Add(sql + (clause.Ascending ? " ASC" : " DESC"));
                }
            }
            return keys;
        }

        private static string Table(EntitySetBase set)
        {
            var table = set.Table ?? set.Name;
            var schema = set.Schema;
            return string.IsNullOrEmpty(schema) ? Q(table) : Q(schema) + "." + Q(table);
        }

        // ----- shapes of expressions -----

        private Shape ShapeOf(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                    {
                        var name = ((DbVariableReferenceExpression)e).VariableName;
                        Shape shape;
                        if (!_variables.TryGetValue(name, out shape))
                        {
                            throw new InvalidOperationException("The variable " + name + " is not bound.");
                        }
                        return shape;
                    }
                case DbExpressionKind.Property:
                    {
                        var property = (DbPropertyExpression)e;
                        var instance = ShapeOf(property.Instance) as Record;
                        if (instance == null)
                        {
                            throw new NotSupportedException("The PostgreSQL provider stand-in cannot access " + property.Property.Name + " here.");
                        }
                        return instance.Get(property.Property.Name);
                    }
                case DbExpressionKind.NewInstance:
                    {
                        var row = e.ResultType.EdmType as RowType;
                        if (row == null)
                        {
                            break;
                        }
                        var arguments = ((DbNewInstanceExpression)e).Arguments;
                        var members = new List<KeyValuePair<string, Shape>>();
                        for (var i = 0; i < arguments.Count; i++)
                        {
                            members.Add(new KeyValuePair<string, Shape>(row.Properties[i].Name, ShapeOf(arguments[i])));
                        }
                        return new Record(members);
                    }
            }
            return new Column(Scalar(e));
        }

        // ----- scalar expressions -----

        private string Scalar(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Constant((DbConstantExpression)e);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + NpgsqlTypeNames.SqlType(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                    {
                        var column = ShapeOf(e) as Column;
                        if (column == null)
                        {
                            throw new NotSupportedException("The PostgreSQL provider stand-in cannot use a whole row as a value.");
                        }
                        return column.Sql;
                    }
                case DbExpressionKind.Equals:
                    return Binary(e, " = ");
                case DbExpressionKind.NotEquals:
                    return Binary(e, " <> ");
                case DbExpressionKind.LessThan:
                    return Binary(e, " < ");
                case DbExpressionKind.LessThanOrEquals:
                    return Binary(e, " <= ");
                case DbExpressionKind.GreaterThan:
                    return Binary(e, " > ");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Binary(e, " >= ");
                case DbExpressionKind.And:
                    return Binary(e, " AND ");
                case DbExpressionKind.Or:
                    return Binary(e, " OR ");
                case DbExpressionKind.Plus:
                    return Binary(e, " + ");
                case DbExpressionKind.Minus:
                    return Binary(e, " - ");
                case DbExpressionKind.Multiply:
                    return Binary(e, " * ");
                case DbExpressionKind.Divide:
                    return Binary(e, " / ");
                case DbExpressionKind.Modulo:
                    return Binary(e, " % ");
                case DbExpressionKind.UnaryMinus:
                    return "(-" + Scalar(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not:
                    return "(NOT " + Scalar(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Scalar(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    {
                        var like = (DbLikeExpression)e;
                        var escape = like.Escape.ExpressionKind == DbExpressionKind.Null ? "''" : Scalar(like.Escape);
                        return "(" + Scalar(like.Argument) + " LIKE " + Scalar(like.Pattern) + " ESCAPE " + escape + ")";
                    }
                case DbExpressionKind.In:
                    {
                        var inExpression = (DbInExpression)e;
                        if (inExpression.List.Count == 0)
                        {
                            return "FALSE";
                        }
                        return "(" + Scalar(inExpression.Item) + " IN (" + string.Join(", ", inExpression.List.Select(Scalar)) + "))";
                    }
                case DbExpressionKind.Case:
                    {
                        var caseExpression = (DbCaseExpression)e;
                        var sb = new StringBuilder("CASE");
                        for (var i = 0; i < caseExpression.When.Count; i++)
                        {
                            sb.Append(" WHEN ").Append(Scalar(caseExpression.When[i])).Append(" THEN ").Append(Scalar(caseExpression.Then[i]));
                        }
                        return sb.Append(" ELSE ").Append(Scalar(caseExpression.Else)).Append(" END").ToString();
                    }
                case DbExpressionKind.Cast:
                    return "CAST(" + Scalar(((DbCastExpression)e).Argument) + " AS " + NpgsqlTypeNames.SqlType(e.ResultType) + ")";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                case DbExpressionKind.IsEmpty:
                    return "NOT EXISTS (" + ToSql(Relation(((DbIsEmptyExpression)e).Argument, null)) + ")";
                case DbExpressionKind.Element:
                    return "(" + ToSql(Relation(((DbElementExpression)e).Argument, null)) + ")";
                case DbExpressionKind.Any:
                case DbExpressionKind.All:
                    {
                        var quantifier = (DbQuantifierExpression)e;
                        var s = Input(quantifier.Input, x => x.GroupBy == null && !x.Distinct && x.Limit == null && x.Offset == null);
                        using (Bind(quantifier.Input.VariableName, s.Shape))
                        {
                            var predicate = Scalar(quantifier.Predicate);
                            s.Where.Add(e.ExpressionKind == DbExpressionKind.Any ? "(" + predicate + ")" : "((" + predicate + ") IS NOT TRUE)");
                        }
                        return (e.ExpressionKind == DbExpressionKind.Any ? "EXISTS (" : "NOT EXISTS (") + ToSql(s) + ")";
                    }
                default:
                    throw new NotSupportedException("The PostgreSQL provider stand-in does not support " + e.ExpressionKind + " expressions.");
            }
        }

        private string Binary(DbExpression e, string op)
        {
            var arithmetic = e as DbArithmeticExpression;
            if (arithmetic != null)
            {
                return "(" + Scalar(arithmetic.Arguments[0]) + op + Scalar(arithmetic.Arguments[1]) + ")";
            }
            var binary = (DbBinaryExpression)e;
            return "(" + Scalar(binary.Left) + op + Scalar(binary.Right) + ")";
        }

        private string Constant(DbConstantExpression constant)
        {
            var kind = PrimitiveKind(constant.ResultType);
            if (_constantsAsParameters)
            {
                var name = "p" + _parameters.Count.ToString(CultureInfo.InvariantCulture);
                var parameter = new NpgsqlParameter(name, NpgsqlTypeNames.DbType(constant.ResultType)) { Value = constant.Value };
                _parameters.Add(parameter);
                return "@" + name;
            }
            return NpgsqlTypeNames.Literal(constant.Value, kind);
        }

        private static PrimitiveTypeKind PrimitiveKind(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            if (primitive != null)
            {
                return primitive.PrimitiveTypeKind;
            }
            var enumType = type.EdmType as EnumType;
            if (enumType != null)
            {
                return enumType.UnderlyingType.PrimitiveTypeKind;
            }
            throw new NotSupportedException("No primitive type for " + type.EdmType.FullName + ".");
        }

        // ----- functions -----

        private string Function(DbFunctionExpression e)
        {
            var args = e.Arguments.Select(Scalar).ToList();
            if (e.Function.NamespaceName != "Edm")
            {
                var name = e.Function.StoreFunctionNameAttribute ?? e.Function.Name;
                var schema = e.Function.Schema;
                return (string.IsNullOrEmpty(schema) || e.Function.BuiltInAttribute ? name : Q(schema) + "." + Q(name)) + "(" + string.Join(", ", args) + ")";
            }
            switch (e.Function.Name)
            {
                // strings
                case "Concat":
                    return "(" + args[0] + " || " + args[1] + ")";
                case "Contains":
                    return "(strpos(" + args[0] + ", " + args[1] + ") > 0)";
                case "StartsWith":
                    return "(strpos(" + args[0] + ", " + args[1] + ") = 1)";
                case "EndsWith":
                    return "(right(" + args[0] + ", char_length(" + args[1] + ")) = " + args[1] + ")";
                case "IndexOf":
                    return "strpos(" + args[1] + ", " + args[0] + ")";
                case "Length":
                    return "char_length(" + args[0] + ")";
                case "ToLower":
                    return "lower(" + args[0] + ")";
                case "ToUpper":
                    return "upper(" + args[0] + ")";
                case "Trim":
                    return "btrim(" + args[0] + ")";
                case "LTrim":
                    return "ltrim(" + args[0] + ")";
                case "RTrim":
                    return "rtrim(" + args[0] + ")";
                case "Substring":
                    return "substr(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Left":
                    return "left(" + args[0] + ", " + args[1] + ")";
                case "Right":
                    return "right(" + args[0] + ", " + args[1] + ")";
                case "Replace":
                    return "replace(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Reverse":
                    return "reverse(" + args[0] + ")";

                // dates and times
                case "Year":
                case "Month":
                case "Day":
                case "Hour":
                case "Minute":
                case "DayOfYear":
                    return "CAST(date_part('" + (e.Function.Name == "DayOfYear" ? "doy" : e.Function.Name.ToLowerInvariant()) + "', " + args[0] + ") AS integer)";
                case "Second":
                    return "CAST(floor(date_part('second', " + args[0] + ")) AS integer)";
                case "Millisecond":
                    return "(CAST(floor(date_part('milliseconds', " + args[0] + ")) AS integer) % 1000)";
                case "CurrentDateTime":
                    return "LOCALTIMESTAMP";
                case "CurrentUtcDateTime":
                    return "(now() AT TIME ZONE 'UTC')";
                case "TruncateTime":
                    return "date_trunc('day', " + args[0] + ")";
                case "CreateDateTime":
                    return "make_timestamp(" + string.Join(", ", args) + ")";
                case "AddYears":
                    return AddInterval(args, "1 year");
                case "AddMonths":
                    return AddInterval(args, "1 month");
                case "AddDays":
                    return AddInterval(args, "1 day");
                case "AddHours":
                    return AddInterval(args, "1 hour");
                case "AddMinutes":
                    return AddInterval(args, "1 minute");
                case "AddSeconds":
                    return AddInterval(args, "1 second");
                case "AddMilliseconds":
                    return AddInterval(args, "1 millisecond");
                case "AddMicroseconds":
                    return AddInterval(args, "1 microsecond");
                case "AddNanoseconds":
                    return "(" + args[0] + " + (" + args[1] + ") / 1000 * INTERVAL '1 microsecond')";
                case "DiffYears":
                    return "CAST(date_part('year', " + args[1] + ") - date_part('year', " + args[0] + ") AS integer)";
                case "DiffMonths":
                    return "CAST((date_part('year', " + args[1] + ") - date_part('year', " + args[0] + ")) * 12 + date_part('month', " + args[1] + ") - date_part('month', " + args[0] + ") AS integer)";
                case "DiffDays":
                    return DiffUnits(args, "day", 86400);
                case "DiffHours":
                    return DiffUnits(args, "hour", 3600);
                case "DiffMinutes":
                    return DiffUnits(args, "minute", 60);
                case "DiffSeconds":
                    return DiffUnits(args, "second", 1);
                case "DiffMilliseconds":
                    return "CAST(round(date_part('epoch', date_trunc('milliseconds', " + args[1] + ") - date_trunc('milliseconds', " + args[0] + ")) * 1000) AS integer)";

                // math
                case "Abs":
                    return "abs(" + args[0] + ")";
                case "Ceiling":
                    return "ceil(" + args[0] + ")";
                case "Floor":
                    return "floor(" + args[0] + ")";
                case "Power":
                    return "power(" + args[0] + ", " + args[1] + ")";
                case "Round":
                    return args.Count == 1
                        ? "round(" + args[0] + ")"
                        : "CAST(round(CAST(" + args[0] + " AS numeric), " + args[1] + ") AS " + NpgsqlTypeNames.SqlType(e.ResultType) + ")";
                case "Truncate":
                    return args.Count == 1
                        ? "trunc(" + args[0] + ")"
                        : "CAST(trunc(CAST(" + args[0] + " AS numeric), " + args[1] + ") AS " + NpgsqlTypeNames.SqlType(e.ResultType) + ")";

                // bits and guids
                case "BitwiseAnd":
                    return "(" + args[0] + " & " + args[1] + ")";
                case "BitwiseOr":
                    return "(" + args[0] + " | " + args[1] + ")";
                case "BitwiseXor":
                    return "(" + args[0] + " # " + args[1] + ")";
                case "BitwiseNot":
                    return "(~" + args[0] + ")";
                case "NewGuid":
                    return "gen_random_uuid()";
                default:
                    throw new NotSupportedException("The PostgreSQL provider stand-in does not support the function Edm." + e.Function.Name + ".");
            }
        }

        private static string AddInterval(List<string> args, string unit)
        {
            return "(" + args[0] + " + (" + args[1] + ") * INTERVAL '" + unit + "')";
        }

        private static string DiffUnits(List<string> args, string unit, int seconds)
        {
            return "CAST(floor(date_part('epoch', date_trunc('" + unit + "', " + args[1] + ") - date_trunc('" + unit + "', " + args[0] + ")) / "
                + seconds.ToString(CultureInfo.InvariantCulture) + ") AS integer)";
        }

        // ----- insert, update, delete -----

        private Shape TargetShape(DbExpressionBinding target, out string table)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            table = Table(set);
            var members = new List<KeyValuePair<string, Shape>>();
            foreach (var property in set.ElementType.Members.OfType<EdmProperty>())
            {
                members.Add(new KeyValuePair<string, Shape>(property.Name, new Column(Q(property.Name))));
            }
            return new Record(members);
        }

        private string Returning(DbExpression returning)
        {
            if (returning == null)
            {
                return "";
            }
            var columns = Flatten(ShapeOf(returning));
            return " RETURNING " + string.Join(", ", columns.Select(c => c.Value + " AS " + Q(c.Key)));
        }

        private string Insert(DbInsertCommandTree tree)
        {
            string table;
            var shape = TargetShape(tree.Target, out table);
            using (Bind(tree.Target.VariableName, shape))
            {
                var columns = new List<string>();
                var values = new List<string>();
                foreach (DbSetClause clause in tree.SetClauses)
                {
                    columns.Add(Q(((DbPropertyExpression)clause.Property).Property.Name));
                    values.Add(Scalar(clause.Value));
                }
                var sql = "INSERT INTO " + table + (columns.Count == 0
                    ? " DEFAULT VALUES"
                    : " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")");
                return sql + Returning(tree.Returning);
            }
        }

        private string Update(DbUpdateCommandTree tree)
        {
            string table;
            var shape = TargetShape(tree.Target, out table);
            using (Bind(tree.Target.VariableName, shape))
            {
                var sets = new List<string>();
                foreach (DbSetClause clause in tree.SetClauses)
                {
                    sets.Add(Q(((DbPropertyExpression)clause.Property).Property.Name) + " = " + Scalar(clause.Value));
                }
                if (sets.Count == 0)
                {
                    // Nothing to change (a concurrency check or a server-computed read): touch the key.
                    var key = ((DbScanExpression)tree.Target.Expression).Target.ElementType.KeyMembers[0].Name;
                    sets.Add(Q(key) + " = " + Q(key));
                }
                return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Scalar(tree.Predicate) + Returning(tree.Returning);
            }
        }

        private string Delete(DbDeleteCommandTree tree)
        {
            string table;
            var shape = TargetShape(tree.Target, out table);
            using (Bind(tree.Target.VariableName, shape))
            {
                return "DELETE FROM " + table + " WHERE " + Scalar(tree.Predicate);
            }
        }

        // ----- function imports -----

        /// <summary>
        /// Calls the store function a function import maps to, as a table function whose columns
        /// are read by name: SELECT * FROM "schema"."name"(@parameter, ...).
        /// </summary>
        private static string Call(DbFunctionCommandTree tree)
        {
            var function = tree.EdmFunction;
            var name = Q(function.StoreFunctionNameAttribute ?? function.Name);
            var schema = function.Schema;
            return "SELECT * FROM " + (string.IsNullOrEmpty(schema) ? name : Q(schema) + "." + name)
                + "(" + string.Join(", ", function.Parameters.Select(p => "@" + p.Name)) + ")";
        }
    }
}
