using System;
using System.Linq.Expressions;

namespace BelraRix.StoreAssistant.Core.BLL
{
    /// <summary>
    /// Builds query predicates piece by piece. Make() gives the empty predicate (null), which
    /// means "no restriction": joining a predicate to it with And or Or gives that predicate, so
    /// the same seed starts both And-chains and Or-chains.
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// The empty predicate, meaning no restriction.
        /// </summary>
        public static Expression<Func<T, bool>> Make<T>()
        {
            return null;
        }

        /// <summary>
        /// A predicate made of the given expression.
        /// </summary>
        public static Expression<Func<T, bool>> Make<T>(Expression<Func<T, bool>> predicate)
        {
            return predicate;
        }

        /// <summary>
        /// Both predicates must hold.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            return Join(expr1, expr2, ExpressionType.AndAlso);
        }

        /// <summary>
        /// Either predicate must hold.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            return Join(expr1, expr2, ExpressionType.OrElse);
        }

        /// <summary>
        /// Joins the bodies over the first predicate's parameter, so query providers see one plain
        /// lambda.
        /// </summary>
        private static Expression<Func<T, bool>> Join<T>(Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2, ExpressionType joinType)
        {
            if (expr1 == null)
            {
                return expr2;
            }
            if (expr2 == null)
            {
                return expr1;
            }

            Expression body2 = new ParameterReplacer(expr2.Parameters[0], expr1.Parameters[0]).Visit(expr2.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.MakeBinary(joinType, expr1.Body, body2), expr1.Parameters);
        }

        /// <summary>
        /// Replaces one lambda parameter by another.
        /// </summary>
        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
