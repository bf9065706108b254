// Stand-in for the phone's LINQ to SQL (System.Data.Linq): a DataContext on the local database, kept in SQLite
// (Microsoft.Data.Sqlite). "isostore:/NAME" is the file NAME in the application's isolated store.
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace System.Data.Linq.Mapping
{
    public enum AutoSync { Default, Always, Never, OnInsert, OnUpdate }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        /// <summary>
        /// DbType is read nowhere here: int properties become INTEGER columns and all others TEXT,
        /// whereas LINQ to SQL's CreateDatabase takes the column type from DbType.
        /// </summary>
        public string DbType { get; set; }
        public bool CanBeNull { get; set; } = true;
        /// <summary>
        /// AutoSync is ignored as well: a generated key is always copied back after an insert.
        /// </summary>
        public AutoSync AutoSync { get; set; }
    }
}

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        private readonly string path;
        private readonly List<ITable> tables = new List<ITable>();
        private SqliteConnection connection;

        public DataContext(string connectionString)
        {
            string name = connectionString.Substring(connectionString.IndexOf("isostore:/") + "isostore:/".Length);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // .NET keeps the store's folder to itself; SQLite needs the file's path.
                string root = (string)typeof(IsolatedStorageFile).GetProperty("RootDirectory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store);
                path = Path.Combine(root, name);
            }
            foreach (FieldInfo field in GetType().GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>)))
            {
                var table = (ITable)Activator.CreateInstance(field.FieldType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this }, null);
                field.SetValue(this, table);
                tables.Add(table);
            }
        }

        /// <summary>
        /// The connection stays open from the first command until Dispose, whereas LINQ to SQL
        /// opens and closes its connection around each operation it runs.
        /// </summary>
        internal SqliteCommand Command(string sql, params object[] values)
        {
            if (connection == null)
            {
                // ReadWrite never creates the file: only CreateDatabase does.
                var opened = new SqliteConnection("Data Source=" + path + ";Mode=ReadWrite;Pooling=False");
                opened.Open();
                connection = opened;
            }
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        public bool DatabaseExists()
        {
            return File.Exists(path);
        }

        public void CreateDatabase()
        {
            File.Create(path).Dispose();
            foreach (ITable table in tables)
            {
                using (var command = Command(table.CreateSql))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public void DeleteDatabase()
        {
            Dispose();
            File.Delete(path);
        }

        /// <summary>
        /// There is no transaction and no concurrency check: each statement commits on its own, and
        /// an update matches on the key alone. LINQ to SQL wraps SubmitChanges in a transaction
        /// and, by default, also compares the original column values, throwing
        /// ChangeConflictException when a row has changed meanwhile. Deletes are not supported at
        /// all.
        /// </summary>
        public void SubmitChanges()
        {
            foreach (ITable table in tables)
            {
                table.SubmitInserts();
            }
            foreach (ITable table in tables)
            {
                table.SubmitUpdates();
            }
        }

        public void Dispose()
        {
            connection?.Dispose();
            connection = null;
        }
    }

    internal interface ITable
    {
        string CreateSql { get; }
        void SubmitInserts();
        void SubmitUpdates();
    }

    /// <summary>
    /// The rows of one entity type. Queries run as LINQ to Objects over the rows read; the entities read or inserted
    /// are tracked, and SubmitChanges writes their changed columns back by primary key.
    /// </summary>
    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
    {
        private readonly DataContext context;
        private readonly string name = typeof(TEntity).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(TEntity).Name;
        private readonly PropertyInfo[] columns = typeof(TEntity).GetProperties().Where(p => p.IsDefined(typeof(ColumnAttribute))).ToArray();
        private readonly int key;
        private readonly List<TEntity> inserts = new List<TEntity>();
        private readonly Dictionary<object, TEntity> identities = new Dictionary<object, TEntity>();
        private readonly Dictionary<TEntity, object[]> originals = new Dictionary<TEntity, object[]>();

        internal Table(DataContext context)
        {
            this.context = context;
            key = Array.FindIndex(columns, c => c.GetCustomAttribute<ColumnAttribute>().IsPrimaryKey);
        }

        public void InsertOnSubmit(TEntity entity)
        {
            inserts.Add(entity);
        }

        private static bool Generated(PropertyInfo column)
        {
            return column.GetCustomAttribute<ColumnAttribute>().IsDbGenerated;
        }

        private static object ToDb(object value)
        {
            return value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) : value;
        }

        private static object FromDb(object value, Type type)
        {
            if (value is DBNull)
            {
                return null;
            }
            return type == typeof(DateTime) ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        string ITable.CreateSql
        {
            get
            {
                return "CREATE TABLE [" + name + "] (" + string.Join(", ", columns.Select(c =>
                {
                    ColumnAttribute column = c.GetCustomAttribute<ColumnAttribute>();
                    string type = c.PropertyType == typeof(int) ? "INTEGER" : "TEXT";
                    return "[" + c.Name + "] " + (column.IsDbGenerated ? "INTEGER PRIMARY KEY AUTOINCREMENT"
                        : type + (column.IsPrimaryKey ? " PRIMARY KEY" : "") + (column.CanBeNull ? "" : " NOT NULL"));
                })) + ")";
            }
        }

        private void Track(TEntity entity)
        {
            object[] values = columns.Select(c => c.GetValue(entity)).ToArray();
            identities[values[key]] = entity;
            originals[entity] = values;
        }

        private List<TEntity> Load()
        {
            var rows = new List<TEntity>();
            using (var command = context.Command("SELECT " + string.Join(", ", columns.Select(c => "[" + c.Name + "]")) + " FROM [" + name + "]"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // An entity already read or inserted by this context is returned as it is, edits included.
                    if (!identities.TryGetValue(FromDb(reader.GetValue(key), columns[key].PropertyType), out TEntity entity))
                    {
                        entity = Activator.CreateInstance<TEntity>();
                        for (int i = 0; i < columns.Length; i++)
                        {
                            columns[i].SetValue(entity, FromDb(reader.GetValue(i), columns[i].PropertyType));
                        }
                        Track(entity);
                    }
                    rows.Add(entity);
                }
            }
            return rows;
        }

        void ITable.SubmitInserts()
        {
            PropertyInfo[] given = columns.Where(c => !Generated(c)).ToArray();
            foreach (TEntity entity in inserts)
            {
                string sql = "INSERT INTO [" + name + "] (" + string.Join(", ", given.Select(c => "[" + c.Name + "]")) + ") VALUES ("
                    + string.Join(", ", given.Select((c, i) => "$p" + i)) + "); SELECT last_insert_rowid()";
                using (var command = context.Command(sql, given.Select(c => ToDb(c.GetValue(entity))).ToArray()))
                {
                    object id = command.ExecuteScalar();
                    // AutoSync.OnInsert: the key the database made is copied back into the entity.
                    foreach (PropertyInfo column in columns.Where(Generated))
                    {
                        column.SetValue(entity, FromDb(id, column.PropertyType));
                    }
                }
                Track(entity);
            }
            inserts.Clear();
        }

        void ITable.SubmitUpdates()
        {
            foreach (TEntity entity in originals.Keys.ToList())
            {
                object[] before = originals[entity];
                PropertyInfo[] changed = columns.Where((c, i) => i != key && !Equals(c.GetValue(entity), before[i])).ToArray();
                if (changed.Length > 0)
                {
                    string sql = "UPDATE [" + name + "] SET " + string.Join(", ", changed.Select((c, i) => "[" + c.Name + "] = $p" + i))
                        + " WHERE [" + columns[key].Name + "] = $p" + changed.Length;
                    object[] values = changed.Select(c => ToDb(c.GetValue(entity))).Append(before[key]).ToArray();
                    using (var command = context.Command(sql, values))
                    {
                        command.ExecuteNonQuery();
                    }
                    Track(entity);
                }
            }
        }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        public Expression Expression
        {
            // Every query, like every enumeration, reads the whole table again, whereas LINQ to
            // SQL translates the query into SQL.
            get { return Load().AsQueryable().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return Array.Empty<TEntity>().AsQueryable().Provider; }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return Load().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
