/*
 * Example that creates one region per command-line name through BaseRepository. It then prints the
 * first page of ten and an OR search for those names, renames the first created row and reads it
 * back, and deletes every created row. It returns 1 when no connection string or name is given.
 */
using Microsoft.EntityFrameworkCore;
using ServicesDAO.Data;
using ServicesDAO.Models;
using ServicesDAO.Repositories;

// Ejemplo de ServicesDAO: crea una región por nombre, pagina, busca, actualiza la primera y elimina las creadas.
if (args.Length < 2)
{
    Console.WriteLine("Uso: dotnet run --project src/servicesDAO/Example -- \"<cadena de conexión>\" <región> [<región>...]");
    return 1;
}

var options = new DbContextOptionsBuilder<CloudServicesDbContext>()
    .UseMySQL(args[0])
    .UseSnakeCaseNamingConvention()
    .Options;
using var context = new CloudServicesDbContext(options);
var repo = new BaseRepository<Region>(context);
// The range skips args[0], the connection string, so every later argument is a region name.
var names = args[1..];

var ids = new List<object>();
foreach (var name in names)
{
    var (success, message, id, error) = await repo.Create(new() { ["regionName"] = name });
    Console.WriteLine($"Create {name}: {success} {message} id={id} {error}");
    // Id is null when Create fails, so only rows that were really inserted are updated and deleted
    // later.
    if (id is not null) ids.Add(id);
}

// Covers all regions in the table ordered by key, and total counts all of them, not only those
// created here.
var (items, total) = await repo.GetPaginated(1, 10, null, null, null);
Console.WriteLine($"Página 1: {Show(items)} (total {total})");

// One eq condition per name joined by OR, so a row with any given name matches, including rows
// that existed before.
var or = names.Select(name => new FilterCondition { Field = "regionName", Operator = "eq", Value = name });
Console.WriteLine($"Search: {Show(await repo.Search(null, or, null))}");

var (updated, updateMessage, _) = await repo.Update(ids[0], new() { ["regionName"] = names[0] + "-actualizada" });
Console.WriteLine($"Update {ids[0]}: {updated} {updateMessage}");
Console.WriteLine($"GetById {ids[0]}: {(await repo.GetById(ids[0], null))?.RegionName}");

foreach (var id in ids)
{
    var (deleted, deleteMessage) = await repo.Delete(id);
    Console.WriteLine($"Delete {id}: {deleted} {deleteMessage}");
}
return 0;

static string Show(IEnumerable<Region> regions) => string.Join(", ", regions.Select(r => $"{r.Id}:{r.RegionName}"));
