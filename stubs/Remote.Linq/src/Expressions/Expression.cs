// Stand-in for the Remote.Linq library (not served): the serializable expression tree sent to the server.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A node of a serializable query expression. Types travel as names (full names for mscorlib,
    /// assembly-qualified names otherwise) and are resolved on the server with Type.GetType.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    [KnownType(typeof(QueryRootExpression))]
    [KnownType(typeof(ParameterExpression))]
    [KnownType(typeof(LambdaExpression))]
    [KnownType(typeof(MemberExpression))]
    [KnownType(typeof(MethodCallExpression))]
    [KnownType(typeof(BinaryExpression))]
    [KnownType(typeof(UnaryExpression))]
    [KnownType(typeof(ConstantExpression))]
    [KnownType(typeof(ConditionalExpression))]
    [KnownType(typeof(TypeBinaryExpression))]
    public abstract class Expression
    {
        internal const string ContractNamespace = "urn:bravinex:remote-linq:expressions";
    }
}
