// Stand-in for the Remote.Linq library (not served): rebuilds a LINQ expression from the serializable tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aqua.Dynamic;
using L = System.Linq.Expressions;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Server side: rebuilds the System.Linq.Expressions tree of a serializable
    /// <see cref="Expression"/>. Query roots are replaced by the queryables a resolver gives;
    /// Include calls are handed to an include handler with their path ("A.B"), or dropped when
    /// there is none.
    /// </summary>
    internal sealed class LinqExpressionBuilder
    {
        private const BindingFlags AllMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        private readonly Func<Type, IQueryable> queryableProvider;

        private readonly Func<IQueryable, string, IQueryable> includeHandler;

        private readonly Dictionary<int, L.ParameterExpression> parameters = new Dictionary<int, L.ParameterExpression>();

        public LinqExpressionBuilder(Func<Type, IQueryable> queryableProvider, Func<IQueryable, string, IQueryable> includeHandler)
        {
            this.queryableProvider = queryableProvider ?? throw new ArgumentNullException(nameof(queryableProvider));
            this.includeHandler = includeHandler;
        }

        /// <summary>
        /// The provider of the first query root met, which runs the rebuilt expression.
        /// </summary>
        public IQueryProvider Provider { get; private set; }

        public L.Expression Build(Expression node)
        {
            switch (node)
            {
                case null:
                    return null;
                case QueryRootExpression root:
                    return this.BuildRoot(root);
                case ParameterExpression parameter:
                    return this.BuildParameter(parameter);
                case LambdaExpression lambda:
                    var lambdaParameters = lambda.Parameters.Select(this.BuildParameter).ToList();
                    return L.Expression.Lambda(TypeNames.Resolve(lambda.Type), this.Build(lambda.Body), lambdaParameters);
                case MemberExpression member:
                    return L.Expression.MakeMemberAccess(this.Build(member.Instance), FindMember(member));
                case MethodCallExpression call:
                    return this.BuildCall(call);
                case BinaryExpression binary:
                    return L.Expression.MakeBinary(binary.NodeType, this.Build(binary.Left), this.Build(binary.Right), binary.IsLiftedToNull, null);
                case UnaryExpression unary:
                    return L.Expression.MakeUnary(unary.NodeType, this.Build(unary.Operand), TypeNames.Resolve(unary.Type));
                case ConstantExpression constant:
                    var type = TypeNames.Resolve(constant.Type);
                    return L.Expression.Constant(ConstantValues.GetValue(constant, type), type);
                case ConditionalExpression conditional:
                    return L.Expression.Condition(this.Build(conditional.Test), this.Build(conditional.IfTrue), this.Build(conditional.IfFalse), TypeNames.Resolve(conditional.Type));
                case TypeBinaryExpression typeBinary:
                    return L.Expression.TypeIs(this.Build(typeBinary.Expression), TypeNames.Resolve(typeBinary.TypeOperand));
                default:
                    throw new NotSupportedException("Expression node '" + node.GetType().Name + "' is not supported.");
            }
        }

        private L.Expression BuildRoot(QueryRootExpression root)
        {
            var elementType = TypeNames.Resolve(root.ElementType);
            var queryable = this.queryableProvider(elementType)
                ?? throw new InvalidOperationException("No queryable for entity type '" + elementType + "'.");
            if (this.Provider == null)
            {
                this.Provider = queryable.Provider;
            }

            return L.Expression.Constant(queryable, typeof(IQueryable<>).MakeGenericType(elementType));
        }

        private L.ParameterExpression BuildParameter(ParameterExpression parameter)
        {
            if (!this.parameters.TryGetValue(parameter.Id, out var result))
            {
                result = L.Expression.Parameter(TypeNames.Resolve(parameter.Type), parameter.Name);
                this.parameters.Add(parameter.Id, result);
            }

            return result;
        }

        private L.Expression BuildCall(MethodCallExpression call)
        {
            var method = FindMethod(call);
            var arguments = call.Arguments.Select(this.Build).ToList();
            if (method.DeclaringType == typeof(RemoteQueryable) && method.Name == nameof(RemoteQueryable.Include))
            {
                return this.BuildInclude(arguments[0], arguments[1]);
            }

            return L.Expression.Call(this.Build(call.Instance), method, arguments);
        }

        private L.Expression BuildInclude(L.Expression source, L.Expression path)
        {
            if (this.includeHandler == null)
            {
                return source;
            }

            // The source is a query (a root, or operators over one): it is created here, without
            // running it, so that the handler can add the include to it.
            var queryable = source is L.ConstantExpression constant
                ? (IQueryable)constant.Value
                : this.Provider.CreateQuery(source);
            var lambda = (L.LambdaExpression)(path is L.UnaryExpression quote ? quote.Operand : path);
            var included = this.includeHandler(queryable, IncludePath.Get(lambda));
            return L.Expression.Constant(included, source.Type);
        }

        private static MemberInfo FindMember(MemberExpression member)
        {
            var type = TypeNames.Resolve(member.DeclaringType);
            var flags = AllMembers | BindingFlags.DeclaredOnly;
            return (MemberInfo)type.GetProperty(member.MemberName, flags)
                ?? type.GetField(member.MemberName, flags)
                ?? throw new MissingMemberException(type.FullName, member.MemberName);
        }

        private static MethodInfo FindMethod(MethodCallExpression call)
        {
            var type = TypeNames.Resolve(call.DeclaringType);
            var genericArguments = (call.GenericArguments ?? new List<string>()).Select(TypeNames.Resolve).ToArray();
            var parameterTypes = (call.ParameterTypes ?? new List<string>()).Select(TypeNames.Resolve).ToArray();
            foreach (var candidate in type.GetMethods(AllMembers))
            {
                if (candidate.Name != call.MethodName || candidate.GetParameters().Length != parameterTypes.Length)
                {
                    continue;
                }

                var method = candidate;
                if (genericArguments.Length > 0)
                {
                    if (!candidate.IsGenericMethodDefinition || candidate.GetGenericArguments().Length != genericArguments.Length)
                    {
                        continue;
                    }

                    try
                    {
                        method = candidate.MakeGenericMethod(genericArguments);
                    }
                    catch (ArgumentException)
                    {
                        // The generic arguments break a constraint of this overload.
                        continue;
                    }
                }
                else if (candidate.IsGenericMethodDefinition)
                {
                    continue;
                }

                if (method.GetParameters().Select((p) => p.ParameterType).SequenceEqual(parameterTypes))
                {
                    return method;
                }
            }

            throw new MissingMethodException(type.FullName, call.MethodName);
        }
    }
}
