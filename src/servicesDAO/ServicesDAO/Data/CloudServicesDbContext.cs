using Microsoft.EntityFrameworkCore;
using ServicesDAO.Repositories;

namespace ServicesDAO.Data;

/// <summary>Contexto de la base cloud_services: un tipo de entidad por modelo de ModelRegistry.</summary>
public class CloudServicesDbContext : DbContext
{
    public CloudServicesDbContext(DbContextOptions<CloudServicesDbContext> options) : base(options) { }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Every registered type becomes an entity type. BaseRepository<T> needs T to be here to
        // find its key.
        foreach (var type in ModelRegistry.All.Values)
            modelBuilder.Entity(type);
    }
}
