// Stand-in for the shop host's (nopCommerce) Nop.Data: one generic repository over linq2db and
// SQLite, table names from the plug-ins' name compatibility, and the migration helpers that build
// a table from an entity and its builder.
using System.Data;
using System.Globalization;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using LinqToDB;
using LinqToDB.Mapping;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;
using Nop.Services.Events;

namespace Nop.Data.Mapping
{
    /// <summary>Table and column names that differ from the class and property names.</summary>
    public interface INameCompatibility
    {
        Dictionary<Type, string> TableNames { get; }
        Dictionary<(Type, string), string> ColumnName { get; }
    }

    public static class NameCompatibilityManager
    {
        /// <summary>Types of the loaded assemblies that are neither abstract nor generic definitions.</summary>
        public static IEnumerable<Type> LoadedTypes() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }).Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters);

        public static string GetTableName(Type type)
        {
            foreach (var compatibility in LoadedTypes().Where(t => typeof(INameCompatibility).IsAssignableFrom(t)))
                if (((INameCompatibility)Activator.CreateInstance(compatibility)).TableNames.TryGetValue(type, out var name))
                    return name;
            return type.Name;
        }
    }
}

namespace Nop.Data.Mapping.Builders
{
    /// <summary>Adds an entity's own column rules to the table that BuildTable creates.</summary>
    public abstract class NopEntityBuilder<TEntity> where TEntity : BaseEntity
    {
        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}

namespace Nop.Data.Extensions
{
    /// <summary>
    /// nopCommerce's ForeignKey takes an optional primary table name before the column name and
    /// also indexes the column. This one always takes the table from TPrimary and adds no index.
    /// </summary>
    public static class FluentMigratorExtensions
    {
        /// <summary>A foreign key from this column to the Id of TPrimary's table.</summary>
        public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(
            this ICreateTableColumnOptionOrWithColumnSyntax column, string primaryColumnName = nameof(BaseEntity.Id), Rule onDelete = Rule.Cascade)
            where TPrimary : BaseEntity =>
            column.ForeignKey(NameCompatibilityManager.GetTableName(typeof(TPrimary)), primaryColumnName).OnDelete(onDelete);
    }
}

namespace Nop.Data.Migrations
{
    /// <summary>A migration whose version is its date and time ("yyyy/MM/dd HH:mm:ss:fffffff").</summary>
    public class NopMigrationAttribute : MigrationAttribute
    {
        public NopMigrationAttribute(string dateTime, string description)
            : base(DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks, description)
        {
        }
    }

    /// <summary>The host does not run such a migration when it updates a plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SkipMigrationOnUpdateAttribute : Attribute { }

    public interface IMigrationManager
    {
        void BuildTable<TEntity>(ICreateExpressionRoot create) where TEntity : BaseEntity;
    }

    public class MigrationManager : IMigrationManager
    {
        public void BuildTable<TEntity>(ICreateExpressionRoot create) where TEntity : BaseEntity
        {
            var table = (CreateTableExpressionBuilder)create.Table(NameCompatibilityManager.GetTableName(typeof(TEntity)));
            table.WithColumn(nameof(BaseEntity.Id)).AsInt32().PrimaryKey().Identity();

            var builderType = NameCompatibilityManager.LoadedTypes().FirstOrDefault(t => typeof(NopEntityBuilder<TEntity>).IsAssignableFrom(t));
            if (builderType != null)
                ((NopEntityBuilder<TEntity>)Activator.CreateInstance(builderType)).MapEntity(table);

            var mapped = table.Expression.Columns.Select(c => c.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (var property in typeof(TEntity).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.CanRead && p.CanWrite && !mapped.Contains(p.Name)))
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var column = table.WithColumn(property.Name);
                // Any type not listed here becomes an Int32 column, double and byte[] among them.
                // nopCommerce's builder has column types of their own for those.
                var typed = type == typeof(string) ? column.AsString()
                    : type == typeof(bool) ? column.AsBoolean()
                    : type == typeof(DateTime) ? column.AsDateTime2()
                    : type == typeof(decimal) ? column.AsDecimal(18, 4)
                    : type == typeof(long) ? column.AsInt64()
                    : type == typeof(Guid) ? column.AsGuid()
                    : column.AsInt32();
                if (!property.PropertyType.IsValueType || type != property.PropertyType)
                    typed.Nullable();
                else
                    typed.NotNullable();
            }
        }
    }
}

namespace Nop.Data
{
    /// <summary>The database of this host: a SQLite file, and the mapping of every loaded entity type.</summary>
    public class NopDataSettings
    {
        public NopDataSettings(string databasePath)
        {
            ConnectionString = $"Data Source={databasePath};Foreign Keys=True";
            var schema = new MappingSchema();
            var builder = new FluentMappingBuilder(schema);
            var map = typeof(NopDataSettings).GetMethod(nameof(Map), BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var type in NameCompatibilityManager.LoadedTypes().Where(t => t.IsSubclassOf(typeof(BaseEntity))))
                map.MakeGenericMethod(type).Invoke(null, new object[] { builder });
            builder.Build();
            Options = new DataOptions().UseSQLite(ConnectionString, LinqToDB.DataProvider.SQLite.SQLiteProvider.Microsoft).UseMappingSchema(schema);
        }

        private static void Map<TEntity>(FluentMappingBuilder builder) where TEntity : BaseEntity =>
            builder.Entity<TEntity>().HasTableName(NameCompatibilityManager.GetTableName(typeof(TEntity)))
                .Property(e => e.Id).IsPrimaryKey().IsIdentity();

        public string ConnectionString { get; }
        public DataOptions Options { get; }
    }

    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null);
        Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func, int pageIndex = 0, int pageSize = int.MaxValue);
        Task InsertAsync(TEntity entity, bool publishEvent = true);
        Task InsertAsync(IList<TEntity> entities, bool publishEvent = true);
        Task UpdateAsync(TEntity entity, bool publishEvent = true);
        Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true);
        Task DeleteAsync(TEntity entity, bool publishEvent = true);
    }

    public class EntityRepository<TEntity> : IRepository<TEntity>, IDisposable where TEntity : BaseEntity
    {
        private readonly DataContext _dataContext;
        private readonly IEventPublisher _eventPublisher;
        private readonly IStaticCacheManager _staticCacheManager;

        public EntityRepository(NopDataSettings settings, IEventPublisher eventPublisher, IStaticCacheManager staticCacheManager)
        {
            _dataContext = new DataContext(settings.Options);
            _eventPublisher = eventPublisher;
            _staticCacheManager = staticCacheManager;
        }

        public IQueryable<TEntity> Table => _dataContext.GetTable<TEntity>();

        public async Task<TEntity> GetByIdAsync(int? id, Func<IStaticCacheManager, CacheKey> getCacheKey = null)
        {
            if (!id.HasValue || id == 0)
                return null;
            var key = getCacheKey?.Invoke(_staticCacheManager);
            TEntity load() => Table.FirstOrDefault(e => e.Id == id.Value);
            return key == null ? load() : await _staticCacheManager.GetAsync(key, load);
        }

        public Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func, int pageIndex = 0, int pageSize = int.MaxValue) =>
            (func == null ? Table : func(Table)).ToPagedListAsync(pageIndex, pageSize);

        public async Task InsertAsync(TEntity entity, bool publishEvent = true)
        {
            // A null entity fails here with a NullReferenceException. nopCommerce's repository
            // throws ArgumentNullException first, in Update and Delete as well.
            entity.Id = _dataContext.InsertWithInt32Identity(entity);
            if (publishEvent)
                await _eventPublisher.PublishAsync(new EntityInsertedEvent<TEntity>(entity));
        }

        /// <summary>
        /// Inserts one row at a time with no transaction, so a failure partway leaves the earlier
        /// rows stored. nopCommerce bulk-inserts the list inside a transaction scope.
        /// </summary>
        public async Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            foreach (var entity in entities)
                await InsertAsync(entity, publishEvent);
        }

        public async Task UpdateAsync(TEntity entity, bool publishEvent = true)
        {
            _dataContext.Update(entity);
            if (publishEvent)
                await _eventPublisher.PublishAsync(new EntityUpdatedEvent<TEntity>(entity));
        }

        public async Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            foreach (var entity in entities)
                await UpdateAsync(entity, publishEvent);
        }

        public async Task DeleteAsync(TEntity entity, bool publishEvent = true)
        {
            _dataContext.Delete(entity);
            if (publishEvent)
                await _eventPublisher.PublishAsync(new EntityDeletedEvent<TEntity>(entity));
        }

        public void Dispose() => _dataContext.Dispose();
    }
}
