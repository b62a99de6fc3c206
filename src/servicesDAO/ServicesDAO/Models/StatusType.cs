namespace ServicesDAO.Models;

/// <summary>Tipo de estado, activo o no (tabla status_type).</summary>
public class StatusType
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    /// <summary>
    /// Not nullable, so a Create that omits it stores false.
    /// </summary>
    public bool Active { get; set; }
}
