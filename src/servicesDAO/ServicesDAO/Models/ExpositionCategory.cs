namespace ServicesDAO.Models;

/// <summary>Categoría de exposición de un servicio (tabla exposition_category).</summary>
public class ExpositionCategory
{
    /// <summary>
    /// Id is the key by EF convention; BaseRepository uses this property.
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// The public name in ModelRegistry is "exp_category".
    /// </summary>
    public string ExpositionCategoryName { get; set; } = null!;
}
