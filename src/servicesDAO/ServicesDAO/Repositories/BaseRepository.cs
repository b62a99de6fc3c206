/*
 * Generic CRUD for one entity type of CloudServicesDbContext. Callers name fields as strings,
 * which are matched to properties without regard to case and converted to each property's type.
 * Reads build an untracked query whose filter is an expression tree (all AND conditions, then at
 * least one OR condition) and sort it by the primary key. Writes work on tracked entities. On a
 * data error the entity is detached, so a later SaveChangesAsync on the same context does not save
 * the failed change.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using ServicesDAO.Data;

namespace ServicesDAO.Repositories;

/// <summary>
/// Repositorio CRUD genérico y dinámico: los campos llegan por nombre (sin distinguir mayúsculas)
/// y los valores se convierten al tipo de cada propiedad. Las lecturas no rastrean entidades.
/// </summary>
public class BaseRepository<T> where T : class
{
    private readonly CloudServicesDbContext _context;
    private readonly IProperty _key;

    public BaseRepository(CloudServicesDbContext context)
    {
        _context = context;
        // Uses only the first key property. T must be an entity type of the model, as every
        // ModelRegistry type is.
        _key = context.Model.FindEntityType(typeof(T))!.FindPrimaryKey()!.Properties[0];
    }

    /// <summary>Crea un registro con los campos dados y devuelve su clave.</summary>
    public async Task<(bool Success, string Message, object? Id, string? Error)> Create(Dictionary<string, object?> data)
    {
        var entity = Activator.CreateInstance<T>();
        try
        {
            Apply(entity, data);
            _context.Add(entity);
            await _context.SaveChangesAsync();
            // Read after saving, so a key the database generates is already set on the entity.
            return (true, "Registro creado", _key.PropertyInfo!.GetValue(entity), null);
        }
        catch (Exception ex) when (IsDataError(ex))
        {
            // The entity is still in the Added state. Detaching it stops the next SaveChangesAsync
            // from trying the insert again. The inner message is preferred because
            // DbUpdateException wraps the provider's error.
            _context.Entry(entity).State = EntityState.Detached;
            return (false, "No se pudo crear el registro", null, ex.InnerException?.Message ?? ex.Message);
        }
    }

    /// <summary>Devuelve el registro con esa clave, o null si no existe.</summary>
    public async Task<T?> GetById(object id, string[]? includes) =>
        await Query([new FilterCondition { Field = _key.Name, Value = id }], null, includes).FirstOrDefaultAsync();

    /// <summary>Actualiza solo los campos dados; Error es "not_found" si la clave no existe.</summary>
    public async Task<(bool Success, string Message, string? Error)> Update(object id, Dictionary<string, object?> data)
    {
        // FindAsync returns the entity this context already tracks, or loads and tracks it, so
        // SaveChangesAsync sees the changes Apply makes.
        var entity = await Find(id);
        if (entity is null) return (false, "Registro no encontrado", "not_found");
        try
        {
            Apply(entity, data);
            await _context.SaveChangesAsync();
            return (true, "Registro actualizado", null);
        }
        catch (Exception ex) when (IsDataError(ex))
        {
            // Apply may have set some fields before failing. Detaching drops them, and the next
            // Find loads the row again.
            _context.Entry(entity).State = EntityState.Detached;
            return (false, "No se pudo actualizar el registro", ex.InnerException?.Message ?? ex.Message);
        }
    }

    /// <summary>Elimina el registro con esa clave.</summary>
    public async Task<(bool Success, string Message)> Delete(object id)
    {
        var entity = await Find(id);
        if (entity is null) return (false, "Registro no encontrado");
        // Exceptions are not filtered here. Every save failure, including a concurrency error when
        // the row is already gone, detaches the entity and is rethrown.
        _context.Remove(entity);
        try
        {
            await _context.SaveChangesAsync();
        }
        catch
        {
            _context.Entry(entity).State = EntityState.Detached;
            throw;
        }
        return (true, "Registro eliminado");
    }

    /// <summary>Devuelve como mucho <paramref name="limit"/> registros.</summary>
    public async Task<IEnumerable<T>> GetAll(string[]? includes, int limit) =>
        await Query(null, null, includes).Take(limit).ToListAsync();

    /// <summary>Devuelve la página pedida (la primera es 1) y el total de registros que cumplen los filtros.</summary>
    public async Task<(IEnumerable<T> Items, int Total)> GetPaginated(int page, int pageSize,
        IEnumerable<FilterCondition>? and, IEnumerable<FilterCondition>? or, string[]? includes)
    {
        var query = Query(and, or, includes);
        // Counts with the same filters before paging, so total covers all matches and not just
        // this page.
        var total = await query.CountAsync();
        // Page 1 skips 0 rows; page 3 with size 10 skips 20.
        var items = await query.Skip((page - 1) * pageSize).Take(pageSize).ToListAsync();
        return (items, total);
    }

    /// <summary>Busca los registros que cumplen todas las condiciones "and" y, si las hay, alguna "or".</summary>
    public async Task<IEnumerable<T>> Search(IEnumerable<FilterCondition>? and, IEnumerable<FilterCondition>? or, string[]? includes) =>
        await Query(and, or, includes).ToListAsync();

    /// <summary>
    /// Converts the id to the key type first, so a string "5" finds int key 5.
    /// </summary>
    private ValueTask<T?> Find(object id) => _context.Set<T>().FindAsync(ConvertTo(id, _key.ClrType));

    private IQueryable<T> Query(IEnumerable<FilterCondition>? and, IEnumerable<FilterCondition>? or, string[]? includes)
    {
        // Results are not tracked. Update and Delete load their own tracked copy through Find.
        IQueryable<T> query = _context.Set<T>().AsNoTracking();
        foreach (var include in includes ?? []) query = query.Include(include);

        var row = Expression.Parameter(typeof(T), "row");
        // Starts from true, so no AND conditions leaves the filter as true. Conditions A and B
        // give true && A && B.
        var filter = (and ?? []).Select(c => Condition(row, c))
            .Aggregate((Expression)Expression.Constant(true), Expression.AndAlso);
        var any = (or ?? []).Select(c => Condition(row, c)).ToList();
        // With OR conditions C and D the filter becomes (true && A && B) && (C || D). Aggregate
        // without a seed needs at least one item, which the count check ensures.
        if (any.Count > 0) filter = Expression.AndAlso(filter, any.Aggregate(Expression.OrElse));

        // Ordering by key gives Skip and Take a stable order between calls.
        return query.Where(Expression.Lambda<Func<T, bool>>(filter, row))
            .OrderBy(r => EF.Property<object>(r, _key.Name));
    }

    private static Expression Condition(ParameterExpression row, FilterCondition condition)
    {
        var property = Property(condition.Field);
        var member = Expression.Property(row, property);
        // The constant is typed as the property, so an int? property compares against an int?
        // constant.
        var value = Expression.Constant(ConvertTo(condition.Value, property.PropertyType), property.PropertyType);
        // Operator names match regardless of case. "contains" calls the property type's Contains
        // method with the value, which is string.Contains for string properties.
        return condition.Operator.ToLowerInvariant() switch
        {
            "eq" => Expression.Equal(member, value),
            "neq" => Expression.NotEqual(member, value),
            "gt" => Expression.GreaterThan(member, value),
            "gte" => Expression.GreaterThanOrEqual(member, value),
            "lt" => Expression.LessThan(member, value),
            "lte" => Expression.LessThanOrEqual(member, value),
            "contains" => Expression.Call(member, nameof(string.Contains), null, value),
            _ => throw new ArgumentException($"Operador '{condition.Operator}' no soportado", nameof(condition)),
        };
    }

    private static void Apply(T entity, Dictionary<string, object?> data)
    {
        // Stops at the first bad field or value, and fields set before it stay on the entity.
        foreach (var (field, value) in data)
        {
            var property = Property(field);
            property.SetValue(entity, ConvertTo(value, property.PropertyType));
        }
    }

    /// <summary>
    /// IgnoreCase lets "regionName" match RegionName. An unknown name throws ArgumentException,
    /// which writes report as a failure and queries let propagate.
    /// </summary>
    private static PropertyInfo Property(string field) =>
        typeof(T).GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
        ?? throw new ArgumentException($"El campo '{field}' no existe en {typeof(T).Name}", nameof(field));

    private static object? ConvertTo(object? value, Type type)
    {
        // For a nullable type such as int?, conversion targets int.
        var target = Nullable.GetUnderlyingType(type) ?? type;
        // Null and values already of the target type pass through unchanged. Otherwise "12"
        // becomes 12 under the invariant culture, while "abc" throws FormatException.
        return value is null || target.IsInstanceOfType(value)
            ? value
            : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only these exception types are turned into a failed result by Create and Update; any other
    /// exception propagates.
    /// </summary>
    private static bool IsDataError(Exception ex) =>
        ex is ArgumentException or DbUpdateException or FormatException or InvalidCastException or OverflowException;
}
