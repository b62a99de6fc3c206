namespace ServicesDAO.Models;

/// <summary>Región donde se ofrecen los servicios (tabla region).</summary>
public class Region
{
    /// <summary>
    /// Id is the key by EF convention; BaseRepository uses this property.
    /// </summary>
    public int Id { get; set; }
    public string RegionName { get; set; } = null!;
}
