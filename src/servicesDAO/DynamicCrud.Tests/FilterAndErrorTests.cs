/*
 * Runs BaseRepository<Region> against the database that DbContextFixture provides, with each test
 * opening its own context. The first test creates rows under a unique prefix and checks that AND
 * and OR conditions combine, and that the second page is right. It deletes those rows in finally.
 * The second test checks that a bad model name or operator throws, that bad writes return Success
 * false, and that a failed write is not saved by a later call on the same context.
 */
using Microsoft.EntityFrameworkCore;
using Xunit;
using DynamicCrud.Tests.Fixtures;
using ServicesDAO.Models;
using ServicesDAO.Repositories;

namespace DynamicCrud.Tests;

/// <summary>
/// Tests de las reglas de filtro AND/OR y de paginación, y de los caminos de error
/// de BaseRepository y ModelRegistry.
/// </summary>
public class FilterAndErrorTests : IClassFixture<DbContextFixture>
{
    private readonly DbContextFixture _fixture;

    public FilterAndErrorTests(DbContextFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task Search_AndOr_And_GetPaginated_SecondPage()
    {
        using var ctx = _fixture.CreateContext();
        var repo = new BaseRepository<Region>(ctx);
        // The "N" format gives 32 hex digits with no dashes, so these names cannot match rows from
        // other runs.
        var prefix = $"test-filter-{Guid.NewGuid():N}-";
        // La cuarta región no lleva el prefijo: el filtro AND debe dejarla fuera.
        string[] names = [prefix + "a", prefix + "b", prefix + "c", $"test-filter-other-{Guid.NewGuid():N}"];
        var ids = new List<object>();
        try
        {
            foreach (var name in names)
                ids.Add((await repo.Create(new() { ["regionName"] = name })).Id!);

            FilterCondition[] and = [new() { Field = "regionName", Operator = "contains", Value = prefix }];
            FilterCondition[] or =
            [
                new() { Field = "regionName", Operator = "eq", Value = names[0] },
                new() { Field = "regionName", Operator = "eq", Value = names[1] },
            ];
            // The AND filter matches a, b and c, and the OR list narrows that to a or b. Order()
            // sorts the result for the comparison.
            var found = await repo.Search(and, or, null);
            Assert.Equal(names[..2], found.Select(r => r.RegionName).Order());

            // Query orders by key, so with keys growing in insertion order, page 2 of size 2 skips
            // a and b and leaves only c.
            var (items, total) = await repo.GetPaginated(2, 2, and, null, null);
            Assert.Equal(3, total);
            Assert.Equal(names[2], Assert.Single(items).RegionName);
        }
        finally
        {
            // Runs even when an assertion fails, so test rows do not stay in the shared database.
            foreach (var id in ids) await repo.Delete(id);
        }
    }

    [Fact]
    public async Task ErrorPaths_ReportFailureOrThrow()
    {
        Assert.Throws<ArgumentException>(() => ModelRegistry.Resolve("no_such_model"));

        using var ctx = _fixture.CreateContext();
        var repo = new BaseRepository<Region>(ctx);

        // The property lookup throws ArgumentException, which Create catches and returns as a
        // failure.
        var unknownField = await repo.Create(new() { ["noSuchField"] = "x" });
        Assert.False(unknownField.Success);
        Assert.False(string.IsNullOrEmpty(unknownField.Error));

        var missingName = await repo.Create(new());
        Assert.False(missingName.Success);
        Assert.False(string.IsNullOrEmpty(missingName.Error));

        // Las escrituras fallidas no quedan pendientes en el contexto para la siguiente.
        var created = await repo.Create(new() { ["regionName"] = "test-error-paths" });
        Assert.True(created.Success, created.Error);
        // The unknown field makes Update fail after it may already have set the name to "x". The
        // next Create's SaveChangesAsync would save that change if the entity were still tracked,
        // and the read below checks that it was not.
        Assert.False((await repo.Update(created.Id!, new() { ["regionName"] = "x", ["noSuchField"] = "x" })).Success);
        var next = await repo.Create(new() { ["regionName"] = "test-error-paths-2" });
        Assert.Equal("test-error-paths", (await repo.GetById(created.Id!, null))!.RegionName);
        // A second context deletes the row. The repo's context still tracks it from Create, so
        // Find returns it without a query, and the delete affects no row.
        using (var other = _fixture.CreateContext()) await new BaseRepository<Region>(other).Delete(next.Id!);
        await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() => repo.Delete(next.Id!));
        Assert.True((await repo.Delete(created.Id!)).Success);

        var update = await repo.Update(-1, new() { ["regionName"] = "x" });
        Assert.False(update.Success);
        Assert.Equal("not_found", update.Error);
        Assert.False((await repo.Delete(-1)).Success);

        await Assert.ThrowsAsync<ArgumentException>(() => repo.Search(
            [new FilterCondition { Field = "regionName", Operator = "like", Value = "x" }], null, null));
    }
}
