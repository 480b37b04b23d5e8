using System.Collections.Generic;
using System.Linq.Expressions;

namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// Defines a set of utility methods for handling Expressions (e.g. partial evaluation).
    /// </summary>
    public interface IExpressionUtility
    {
        /// <summary>
        /// Evaluates a given Expression and returns the resulting Expression object.
        /// </summary>
        /// <param name="expression">Expression to evaluate</param>
        /// <returns>Evaluated Expression</returns>
        Expression PartiallyEvaluate(Expression expression);

        /// <summary>
        /// Retrieves all member expression of a given expression.
        /// </summary>
        /// <param name="expression">Expression to check</param>
        /// <returns>All child member expressions of this expression</returns>
        IEnumerable<MemberExpression> GetMemberExpressions(Expression expression);
    }
}
