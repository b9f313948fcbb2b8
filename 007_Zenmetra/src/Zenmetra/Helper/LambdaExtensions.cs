using System;
using System.Linq.Expressions;

namespace Zenmetra.Helper
{
    /// <summary>
    /// Names of members given as lambdas, e.g. GetPropertyName(() => FromDate) gives "FromDate".
    /// </summary>
    public static class LambdaExtensions
    {
        public static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            return ((MemberExpression)expression.Body).Member.Name;
        }
    }
}
