// STAND-IN for the Suteki.Common repositories over SQL Server and LINQ to SQL, which can't be had here.
// Only the members that the app calls, over an in-memory database: one table per [Table]-mapped type,
// living for the life of the process. A repository is a unit of work: it hands out copies of the rows,
// and only SubmitChanges writes the changes, inserts (numbering database-generated keys) and deletes to the table.
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;

namespace Suteki.Common.Repositories
{
    public class IDLabelPair
    {
        public int ID { get; set; }
        public string Label { get; set; }
    }

    public interface IRepository
    {
        IQueryable<IDLabelPair> GetAllAsIDLabelPairs();
    }

    public interface IRepository<T> : IRepository where T : class
    {
        IQueryable<T> GetAll();
        T GetById(int id);
        void InsertOnSubmit(T entity);
        void DeleteOnSubmit(T entity);
        void SubmitChanges();
    }

    public class RepositoryFactory
    {
        private static readonly RepositoryFactory _instance = new RepositoryFactory();

        public static RepositoryFactory GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// A new unit of work over the table of the [Table]-mapped type named model_name.
        /// </summary>
        public IRepository GetRepository(string model_name)
        {
            var model_type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .First(t => t.Name == model_name && t.IsDefined(typeof(TableAttribute), false));
            return (IRepository)Activator.CreateInstance(typeof(Repository<>).MakeGenericType(model_type));
        }
    }

    public class Repository<T> : IRepository<T> where T : class
    {
        private static readonly List<T> _table = new List<T>();
        private static readonly PropertyInfo _key = typeof(T).GetProperties()
            .First(p => p.GetCustomAttributes(typeof(ColumnAttribute), true).Cast<ColumnAttribute>().Any(c => c.IsPrimaryKey));
        private static readonly bool _key_is_db_generated = _key.GetCustomAttributes(typeof(ColumnAttribute), true).Cast<ColumnAttribute>().Single().IsDbGenerated;
        private static int _last_key;
        private static readonly MethodInfo _clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly Dictionary<int, T> _loaded = new Dictionary<int, T>();
        private readonly List<T> _inserted = new List<T>();
        private readonly List<T> _deleted = new List<T>();

        private static int KeyOf(T entity)
        {
            return (int)_key.GetValue(entity, null);
        }

        private static T Copy(T entity)
        {
            return (T)_clone.Invoke(entity, null);
        }

        /// <summary>
        /// The rows as this unit of work sees them: each row once, as the copy that it hands out.
        /// </summary>
        private List<T> Load()
        {
            lock (_table)
            {
                return _table.Select(row =>
                {
                    T loaded;
                    if (!_loaded.TryGetValue(KeyOf(row), out loaded))
                        _loaded[KeyOf(row)] = loaded = Copy(row);
                    return loaded;
                }).ToList();
            }
        }

        public IQueryable<T> GetAll()
        {
            return Load().AsQueryable();
        }

        public T GetById(int id)
        {
            return Load().FirstOrDefault(e => KeyOf(e) == id);
        }

        public IQueryable<IDLabelPair> GetAllAsIDLabelPairs()
        {
            return Load().Select(e => new IDLabelPair { ID = KeyOf(e), Label = e.ToString() }).ToList().AsQueryable();
        }

        public void InsertOnSubmit(T entity)
        {
            _inserted.Add(entity);
        }

        public void DeleteOnSubmit(T entity)
        {
            _deleted.Add(entity);
        }

        public void SubmitChanges()
        {
            lock (_table)
            {
                foreach (var entity in _loaded.Values)
                {
                    var index = _table.FindIndex(row => KeyOf(row) == KeyOf(entity));
                    if (index >= 0)
                        _table[index] = Copy(entity);
                }
                foreach (var entity in _inserted)
                {
                    if (_key_is_db_generated)
                        _key.SetValue(entity, ++_last_key, null);
                    _table.Add(Copy(entity));
                    _loaded[KeyOf(entity)] = entity;
                }
                foreach (var entity in _deleted)
                    _table.RemoveAll(row => KeyOf(row) == KeyOf(entity));
                _inserted.Clear();
                _deleted.Clear();
            }
        }
    }
}
