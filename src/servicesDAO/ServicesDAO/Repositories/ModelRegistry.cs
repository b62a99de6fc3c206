using ServicesDAO.Models;

namespace ServicesDAO.Repositories;

/// <summary>
/// Registro único de modelos CRUD: nombre público → tipo de entidad.
/// CloudServicesDbContext registra en el modelo de EF cada tipo de esta lista.
/// </summary>
public static class ModelRegistry
{
    /// <summary>
    /// Keys are public names looked up with exact case. "Region" does not resolve, and Resolve
    /// throws ArgumentException listing the valid names. Each entry added here also becomes an
    /// entity type in CloudServicesDbContext.
    /// </summary>
    public static IReadOnlyDictionary<string, Type> All { get; } = new Dictionary<string, Type>
    {
        ["region"] = typeof(Region),
        ["periodicity"] = typeof(Periodicity),
        ["exp_category"] = typeof(ExpositionCategory),
        ["status_type"] = typeof(StatusType),
    };

    /// <summary>Devuelve el tipo de entidad registrado con ese nombre.</summary>
    public static Type Resolve(string name) =>
        All.TryGetValue(name, out var type)
            ? type
            : throw new ArgumentException($"Modelo '{name}' no registrado. Disponibles: {string.Join(", ", All.Keys)}", nameof(name));
}
