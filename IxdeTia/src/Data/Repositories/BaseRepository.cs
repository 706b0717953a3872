/*
 * Generic data access over an AppDataContext for any entity class with a parameterless
 * constructor, offering table reads, raw SQL queries and single-row writes. Each method forwards
 * straight to the shared context and caches nothing. Filters passed as Func run in memory over the
 * enumerated table rows. Expression filters in Get and GetAsList stay on the table query.
 * Arguments to the SQL methods bind to ? placeholders in order.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdeTia.Data.Repositories
{
    public class BaseRepository<TEntity> where TEntity : class, new()
    {
        public BaseRepository(AppDataContext context)
        {
            this.Context = context;
        }

        internal AppDataContext Context { get; private set; }

        #region Queries

        /// <summary>
        /// A Func filter uses the in-memory LINQ overload over all rows. Without a filter the first
        /// row is read, and an empty table gives null.
        /// </summary>
        public virtual TEntity First(Func<TEntity, bool> filter = null)
        {
            if (filter != null)
                return Context.Table<TEntity>().FirstOrDefault(filter);

            return Context.Table<TEntity>().FirstOrDefault();
        }

        /// <summary>
        /// As in First, a Func filter counts in memory; with no filter the count comes from the
        /// table query.
        /// </summary>
        public virtual int Count(Func<TEntity, bool> filter = null)
        {
            if (filter != null)
                return Context.Table<TEntity>().Count(filter);

            return Context.Table<TEntity>().Count();
        }

        /// <summary>
        /// Runs the statement through Query and drops the mapped result, so the SQL text decides
        /// what actually happens.
        /// </summary>
        public virtual void UpdateBySql(string sql, params object[] args)
        {
            Context.Query<TEntity>(sql, args);
        }

        /// <summary>
        /// Returns the first row the query maps to TEntity, or null when the query yields none.
        /// </summary>
        public virtual TEntity FindBySql(string sql, params object[] args)
        {
            return Context.FindWithQuery<TEntity>(sql, args);
        }

        public virtual List<TEntity> SqlToList(string sql, params object[] args)
        {
            return Context.Query<TEntity>(sql, args);
        }

        #endregion

        public virtual void Insert(TEntity entity)
        {
            Context.Insert(entity);
        }

        public virtual void Delete(object id)
        {
            Context.Delete<TEntity>(id);
        }

        public virtual void Delete(TEntity entityToDelete)
        {
            Context.Delete(entityToDelete);
        }

        public virtual void Update(TEntity entityToUpdate)
        {
            Context.Update(entityToUpdate);
        }

        /// <summary>
        /// When an ordering is given, the ordered query is returned without being enumerated, so it
        /// runs each time it is iterated. Otherwise the rows are read into a list at once.
        /// </summary>
        public virtual IEnumerable<TEntity> Get<TOrderby>(Expression<Func<TEntity, bool>> filter = null, Expression<Func<TEntity, TOrderby>> orderBy = null)
        {
            var result = Context.Table<TEntity>();

            if (filter != null)
            {
                result = result.Where(filter);
            }
            
            if (orderBy != null)
                return result.OrderBy(orderBy);

            return result.ToList<TEntity>();
        }

        /// <summary>
        /// Same filtering and ordering as Get, but the rows are always read into a list before
        /// returning.
        /// </summary>
        public virtual IList<TEntity> GetAsList<TOrderby>(Expression<Func<TEntity, bool>> filter = null, Expression<Func<TEntity, TOrderby>> orderBy = null)
        {
            var result = Context.Table<TEntity>();

            if (filter != null)
                result = result.Where(filter);

            if (orderBy != null)
                return result.OrderBy(orderBy).ToList();

            return result.ToList();
        }

        public List<TEntity> GetAll()
        {
            return Context.Table<TEntity>().ToList();
        }

        public virtual List<TEntity> GetWithRawSql(string query, params object[] parameters)
        {
            return Context.Query<TEntity>(query, parameters).ToList();
        }

        public virtual IEnumerable<TEntity> GetWithRawSqlAsEnumerable(string query, params object[] parameters)
        {
            return Context.Query<TEntity>(query, parameters);
        }

        /// <summary>
        /// The query takes no parameters and must yield a single value convertible to int.
        /// </summary>
        public virtual int CountWithSql(string query)
        {
            return Context.ExecuteScalar<int>(query);
        }
    }
}
