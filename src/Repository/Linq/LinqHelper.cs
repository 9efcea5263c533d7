/*
 * Builds LINQ expression-tree filters that keep entities whose selected date values fall in or
 * overlap a requested interval, so the test stays part of an IQueryable query. The public
 * BelongsToTheInterval overloads check their selectors, ask the GetBody helpers for comparison
 * bodies over the selectors' own bodies, wrap each body in a lambda over the selector's parameter
 * and pass the result to Where. Or and Compose join such lambdas into one predicate by rebinding
 * the second lambda's parameters to the first's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JALTEVIK.BusinessLogic.Archive;

namespace JALTEVIK.BusinessLogic.Repository.Linq
{
    public static class LinqHelper
    {
        /// <summary>
        ///  Select events that belongs to requested interval
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <typeparam name="TValue1"></typeparam>
        /// <typeparam name="TValue2"></typeparam>
        /// <param name="query"></param>
        /// <param name="selectorStart"></param>
        /// <param name="selectorStop"></param>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        /// <returns></returns>
        public static IQueryable<TEntity> BelongsToTheInterval<TEntity, TValue1, TValue2>(this IQueryable<TEntity> query,
                                Expression<Func<TEntity, TValue1>> selectorStart,
                                Expression<Func<TEntity, TValue2>> selectorStop,
                                DateTime start,
                                DateTime stop)
        {
            // Null selectors end with ArgumentNullException named for the parameter, before any
            // expression is built.
            if (selectorStart == null) ThrowIfArgumentNull(selectorStart, "selectorStart");
            if (selectorStop == null) ThrowIfArgumentNull(selectorStop, "selectorStop");

            if (start == null) ThrowIfArgumentNull(start, "start");
            if (start == null) ThrowIfArgumentNull(start, "stop");

            //start <= eventStart <= stop
            Expression startInIntervalBody = GetBody<TEntity, TValue1>(selectorStart, start, stop);
            // The lambda reuses selectorStart's own parameter, because the body built from
            // selectorStart.Body refers to that parameter object and a fresh one would leave it
            // unbound.
            var startInInterval = Expression.Lambda<Func<TEntity, bool>>(startInIntervalBody, selectorStart.Parameters.Single());
            

            //start <= eventStop <= stop
            Expression stopInIntervalBody = GetBody<TEntity, TValue2>(selectorStop, start, stop);
            var stopInInterval = Expression.Lambda<Func<TEntity, bool>>(stopInIntervalBody, selectorStop.Parameters.Single());

            //eventStart <= start and stop <= eventStop
            Expression belongsToIntervalBody = GetBody<TEntity, TValue1, TValue2>(selectorStart, selectorStop, start, stop);
            var belongsToInterval = Expression.Lambda<Func<TEntity, bool>>(belongsToIntervalBody, selectorStop.Parameters.Single());

            // The three tests are ORed, so for the interval 10:00 to 11:00 an event 10:10 to 10:20
            // passes the first, 09:30 to 10:15 the second, 09:00 to 12:00 the third, and 08:00 to
            // 09:00 none; all bounds are inclusive, so an event ending exactly at 10:00 still
            // passes.
            return query.Where(startInInterval.Or(stopInInterval).Or(belongsToInterval));
        }

        /// <summary>
        /// Select event that starting or ending inside of requested interval
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="query"></param>
        /// <param name="selector"></param>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        /// <returns></returns>
        public static IQueryable<TEntity> BelongsToTheInterval<TEntity, TValue>(this IQueryable<TEntity> query,
                                Expression<Func<TEntity, TValue>> selector,
                                DateTime start,
                                DateTime stop)
        {
            if (selector == null) ThrowIfArgumentNull(selector, "selector");
            if (start == null) ThrowIfArgumentNull(start, "start");
            if (start == null) ThrowIfArgumentNull(start, "stop");

            ParameterExpression param = selector.Parameters.Single();
            // Unlike the two-selector overload, this keeps only entities whose one selected value
            // lies inside the interval; TValue must accept a DateTime value, otherwise
            // Expression.Constant throws ArgumentException.
            var conds = new List<Expression>
                {
                    Expression.GreaterThanOrEqual(selector.Body, Expression.Constant(start, typeof(TValue))),
                    Expression.LessThanOrEqual(selector.Body, Expression.Constant(stop, typeof(TValue)))
                };

            // With exactly two items, Aggregate yields one And node over both comparisons.
            Expression filter = conds.Aggregate<Expression>(Expression.And);
            // Building the lambda on the selector's own parameter keeps selector.Body bound when
            // Where adds it to the query.
            Expression<Func<TEntity, bool>> exp = Expression.Lambda<Func<TEntity, bool>>(filter, param);
            return query.Where(exp);
        }

        /// <summary>
        /// Returns an And of two inclusive comparisons on selector.Body that still refers to the
        /// selector's parameter, so the caller must build its lambda on that same parameter.
        /// </summary>
        private static Expression GetBody<TEntity, TValue>(
            Expression<Func<TEntity, TValue>> selector, DateTime start, DateTime stop)
        {
            var conds = new List<Expression>()
                {
                    //start <= value <= stop 
                    Expression.GreaterThanOrEqual(selector.Body, Expression.Constant(start, typeof(TValue))),
                    Expression.LessThanOrEqual(selector.Body, Expression.Constant(stop, typeof(TValue))),
                };
            return conds.Aggregate<Expression>(Expression.And);
        }

        /// <summary>
        /// Matches events that cover the whole interval, the case the two end-point tests miss when
        /// an event starts before the interval and stops after it.
        /// </summary>
        private static Expression GetBody<TEntity, TValue1, TValue2>(
            Expression<Func<TEntity, TValue1>> selectorStart,
            Expression<Func<TEntity, TValue2>> selectorStop,
            DateTime start, 
            DateTime stop)
        {
            var conds = new List<Expression>()
                {
                    //eventStart <= start and stop <= eventStop
                    Expression.LessThanOrEqual(selectorStart.Body, Expression.Constant(start, typeof(TValue1))),
                    Expression.LessThanOrEqual(Expression.Constant(stop, typeof(TValue2)), selectorStop.Body)
                };
            return conds.Aggregate<Expression>(Expression.And);
        }

        /// <summary>
        /// Return true if event started before interval and ended after
        /// </summary>
        /// <param name="eventStart"></param>
        /// <param name="eventStop"></param>
        /// <param name="intervalStart"></param>
        /// <param name="intervalStop"></param>
        /// <returns></returns>
        private static bool BelongsToTheInterval(DateTime eventStart,
                                                 DateTime eventStop,
                                                 DateTime intervalStart,
                                                 DateTime intervalStop)
        {
            return eventStart <= intervalStart && intervalStop <= eventStop;
        }

        /// <summary>
        /// Pairs each of first's parameters with second's parameter at the same position, so second
        /// needs at least as many parameters; the map keyed by second's parameters goes to
        /// ParameterRebinder.ReplaceParameters with second's body, and merge combines both bodies
        /// under first's parameters only.
        /// </summary>
        public static Expression<T> Compose<T>(this Expression<T> first, Expression<T> second, 
            Func<Expression, Expression, Expression> merge)
        {
            // зіставляємо параметри виразів
            var map = first.Parameters.Select((f, i) => new {f, s = second.Parameters[i]})
                           .ToDictionary(p => p.s, p => p.f);

            // міняємо параметри у тілі виразу
            Expression secondBody = ParameterRebinder.ReplaceParameters(map, second.Body);

            // створюємо новий лямбда-вираз
            return Expression.Lambda<T>(merge(first.Body, secondBody), first.Parameters);
        }

        /// <summary>
        /// Joins two predicates with Expression.Or into one Boolean node, and the result takes
        /// first's parameter.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> first, Expression<Func<T, bool>> second)
        {
            return first.Compose(second, Expression.Or);
        }

        #region Private Methods

        /// <summary>
        /// Throws ArgumentNullException carrying name when arg is null and does nothing otherwise.
        /// </summary>
        private static void ThrowIfArgumentNull(object arg, string name)
        {
            if (arg == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        #endregion
    }
}
