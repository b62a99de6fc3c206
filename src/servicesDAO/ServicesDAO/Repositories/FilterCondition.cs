namespace ServicesDAO.Repositories;

/// <summary>
/// Condición de filtro: Field es el nombre de una propiedad (sin distinguir mayúsculas),
/// Operator uno de eq, neq, gt, gte, lt, lte, contains, y Value el valor a comparar.
/// </summary>
public class FilterCondition
{
    /// <summary>
    /// An empty or unknown Field throws ArgumentException when the condition is built.
    /// </summary>
    public string Field { get; set; } = "";
    /// <summary>
    /// GetById relies on this default of "eq".
    /// </summary>
    public string Operator { get; set; } = "eq";
    public object? Value { get; set; }
}
