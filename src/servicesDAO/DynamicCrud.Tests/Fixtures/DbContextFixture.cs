using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using ServicesDAO.Data;

namespace DynamicCrud.Tests.Fixtures;

/// <summary>
/// Fixture compartido: crea contextos CloudServicesDbContext apuntando a la DB local.
/// La conexión se lee de appsettings.test.json en el directorio de salida.
/// </summary>
public class DbContextFixture : IDisposable
{
    /// <summary>
    /// Built once and shared; every CreateContext call makes a new context over these same options.
    /// </summary>
    private readonly DbContextOptions<CloudServicesDbContext> _options;

    public DbContextFixture()
    {
        // optional: false makes a missing file throw here, so every test using this fixture fails
        // before it runs.
        var config = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.test.json", optional: false)
            .Build();

        var conn = config.GetConnectionString("Local")
            ?? throw new InvalidOperationException("ConnectionStrings:Local no está configurado en appsettings.test.json");

        _options = new DbContextOptionsBuilder<CloudServicesDbContext>()
            .UseMySQL(conn)
            .UseSnakeCaseNamingConvention()
            .Options;
    }

    /// <summary>Crea un contexto fresco — cada operación CRUD debería obtener el suyo.</summary>
    public CloudServicesDbContext CreateContext() => new CloudServicesDbContext(_options);

    public void Dispose() { }
}
