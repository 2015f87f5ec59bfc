// Stand-in for the Remote.Linq library (not served): turns a LINQ expression into the serializable tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aqua.Dynamic;
using L = System.Linq.Expressions;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Client side: evaluates every sub-tree that depends neither on a lambda parameter nor on a
    /// query root (captured variables, closures such as filter.OwnerId) into a constant, then
    /// translates the LINQ expression into the serializable <see cref="Expression"/>.
    /// </summary>
    internal sealed class RemoteExpressionBuilder
    {
        private readonly Dictionary<L.ParameterExpression, int> parameterIds = new Dictionary<L.ParameterExpression, int>();

        private readonly Func<IQueryable, bool> isQueryRoot;

        private RemoteExpressionBuilder(Func<IQueryable, bool> isQueryRoot)
        {
            this.isQueryRoot = isQueryRoot;
        }

        /// <summary>
        /// Translates <paramref name="expression"/>; constants holding a queryable for which
        /// <paramref name="isQueryRoot"/> holds become query roots.
        /// </summary>
        public static Expression Build(L.Expression expression, Func<IQueryable, bool> isQueryRoot)
        {
            var evaluated = new LocalEvaluator().Evaluate(expression);
            return new RemoteExpressionBuilder(isQueryRoot).Visit(evaluated);
        }

        private Expression Visit(L.Expression node)
        {
            if (node == null)
            {
                return null;
            }

            switch (node)
            {
                case L.ConstantExpression constant:
                    return this.VisitConstant(constant);
                case L.ParameterExpression parameter:
                    return this.VisitParameter(parameter);
                case L.LambdaExpression lambda:
                    return new LambdaExpression
                    {
                        Type = TypeNames.GetName(lambda.Type),
                        Parameters = lambda.Parameters.Select(this.VisitParameter).ToList(),
                        Body = this.Visit(lambda.Body),
                    };
                case L.MemberExpression member:
                    return new MemberExpression
                    {
                        Instance = this.Visit(member.Expression),
                        DeclaringType = TypeNames.GetName(member.Member.DeclaringType),
                        MemberName = member.Member.Name,
                    };
                case L.MethodCallExpression call:
                    return new MethodCallExpression
                    {
                        Instance = this.Visit(call.Object),
                        DeclaringType = TypeNames.GetName(call.Method.DeclaringType),
                        MethodName = call.Method.Name,
                        GenericArguments = call.Method.IsGenericMethod
                            ? call.Method.GetGenericArguments().Select(TypeNames.GetName).ToList()
                            : new List<string>(),
                        ParameterTypes = call.Method.GetParameters().Select((p) => TypeNames.GetName(p.ParameterType)).ToList(),
                        Arguments = call.Arguments.Select(this.Visit).ToList(),
                    };
                case L.BinaryExpression binary:
                    return new BinaryExpression
                    {
                        NodeType = binary.NodeType,
                        Left = this.Visit(binary.Left),
                        Right = this.Visit(binary.Right),
                        IsLiftedToNull = binary.IsLiftedToNull,
                    };
                case L.UnaryExpression unary:
                    return new UnaryExpression
                    {
                        NodeType = unary.NodeType,
                        Operand = this.Visit(unary.Operand),
                        Type = TypeNames.GetName(unary.Type),
                    };
                case L.ConditionalExpression conditional:
                    return new ConditionalExpression
                    {
                        Test = this.Visit(conditional.Test),
                        IfTrue = this.Visit(conditional.IfTrue),
                        IfFalse = this.Visit(conditional.IfFalse),
                        Type = TypeNames.GetName(conditional.Type),
                    };
                case L.TypeBinaryExpression typeBinary:
                    return new TypeBinaryExpression
                    {
                        Expression = this.Visit(typeBinary.Expression),
                        TypeOperand = TypeNames.GetName(typeBinary.TypeOperand),
                    };
                default:
                    throw new NotSupportedException("Expression node '" + node.NodeType + "' cannot be sent to the server: " + node);
            }
        }

        private ParameterExpression VisitParameter(L.ParameterExpression parameter)
        {
            if (!this.parameterIds.TryGetValue(parameter, out var id))
            {
                id = this.parameterIds.Count + 1;
                this.parameterIds.Add(parameter, id);
            }

            return new ParameterExpression { Id = id, Name = parameter.Name, Type = TypeNames.GetName(parameter.Type) };
        }

        private Expression VisitConstant(L.ConstantExpression constant)
        {
            if (constant.Value is IQueryable queryable && this.isQueryRoot(queryable))
            {
                return new QueryRootExpression { ElementType = TypeNames.GetName(queryable.ElementType) };
            }

            var result = new ConstantExpression { Type = TypeNames.GetName(constant.Type) };
            var value = constant.Value;
            if (value == null)
            {
                return result;
            }

            if (ScalarValue.IsScalar(value.GetType()))
            {
                result.Value = ScalarValue.ToText(value);
            }
            else if (value is IEnumerable items && ScalarValue.IsScalar(CollectionTypes.GetElementType(constant.Type)))
            {
                result.Items = items.Cast<object>().Select((item) => item == null ? null : ScalarValue.ToText(item)).ToList();
            }
            else
            {
                throw new NotSupportedException("A constant of type '" + value.GetType() + "' cannot be sent to the server.");
            }

            return result;
        }

        /// <summary>
        /// Replaces the largest sub-trees that use no lambda parameter and no queryable by
        /// constants holding their value.
        /// </summary>
        private sealed class LocalEvaluator : L.ExpressionVisitor
        {
            private readonly HashSet<L.Expression> candidates = new HashSet<L.Expression>();

            private bool dependent;

            private bool nominating;

            public L.Expression Evaluate(L.Expression expression)
            {
                this.nominating = true;
                this.Visit(expression);
                this.nominating = false;
                return this.Visit(expression);
            }

            public override L.Expression Visit(L.Expression node)
            {
                if (node == null)
                {
                    return null;
                }

                if (!this.nominating)
                {
                    return this.candidates.Contains(node) ? EvaluateNode(node) : base.Visit(node);
                }

                // Nominating, bottom-up: a node is a candidate when none of its children depends
                // on a parameter or a queryable and it does not itself.
                var parentDependent = this.dependent;
                this.dependent = false;
                base.Visit(node);
                if (!this.dependent)
                {
                    if (IsIndependent(node))
                    {
                        this.candidates.Add(node);
                    }
                    else
                    {
                        this.dependent = true;
                    }
                }

                this.dependent |= parentDependent;
                return node;
            }

            private static bool IsIndependent(L.Expression node)
            {
                return node.NodeType != L.ExpressionType.Parameter
                    && !(node is L.ConstantExpression constant && constant.Value is IQueryable);
            }

            private static L.Expression EvaluateNode(L.Expression node)
            {
                if (node.NodeType == L.ExpressionType.Constant)
                {
                    return node;
                }

                var function = L.Expression.Lambda<Func<object>>(L.Expression.Convert(node, typeof(object))).Compile();
                return L.Expression.Constant(function(), node.Type);
            }
        }
    }
}
