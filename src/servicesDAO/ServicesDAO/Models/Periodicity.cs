namespace ServicesDAO.Models;

/// <summary>Periodicidad de facturación o de uso (tabla periodicity).</summary>
public class Periodicity
{
    /// <summary>
    /// Id is the key by EF convention; BaseRepository uses this property.
    /// </summary>
    public int Id { get; set; }
    public string Name { get; set; } = null!;
}
