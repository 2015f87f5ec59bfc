// Stand-in for the Remote.Linq library (not served): the dotted path of an Include lambda.
using System;
using System.Linq;
using L = System.Linq.Expressions;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Turns an Include lambda into its dotted path: u => u.OrganizationalUnit.Parent gives
    /// "OrganizationalUnit.Parent", and x => x.Participants.Select(p => p.User) gives
    /// "Participants.User".
    /// </summary>
    internal static class IncludePath
    {
        public static string Get(L.LambdaExpression lambda)
        {
            return Get(lambda.Body);
        }

        private static string Get(L.Expression node)
        {
            switch (node)
            {
                case L.ParameterExpression _:
                    return string.Empty;
                case L.UnaryExpression unary when unary.NodeType == L.ExpressionType.Convert || unary.NodeType == L.ExpressionType.ConvertChecked:
                    return Get(unary.Operand);
                case L.MemberExpression member:
                    return Join(Get(member.Expression), member.Member.Name);
                case L.MethodCallExpression call when call.Method.Name == nameof(Enumerable.Select) && call.Arguments.Count == 2:
                    var selector = (L.LambdaExpression)(call.Arguments[1] is L.UnaryExpression quote ? quote.Operand : call.Arguments[1]);
                    return Join(Get(call.Arguments[0]), Get(selector.Body));
                default:
                    throw new NotSupportedException("An include path must be a chain of properties: " + node);
            }
        }

        private static string Join(string first, string second)
        {
            return first.Length == 0 ? second : second.Length == 0 ? first : first + "." + second;
        }
    }
}
