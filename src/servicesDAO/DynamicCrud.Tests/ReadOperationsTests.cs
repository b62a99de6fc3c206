/*
 * Runs the same three read checks against every model name in ModelRegistry.All, with one theory
 * case per key. Each test resolves the name to an entity type, opens its own context from the
 * shared fixture, builds a repository through RepoHelper and awaits a single read call. xUnit
 * creates the fixture once for the class and shares it across all cases, and each context is
 * disposed when its test ends.
 */
using Xunit;
using DynamicCrud.Tests.Fixtures;
using ServicesDAO.Repositories;

namespace DynamicCrud.Tests;

/// <summary>
/// Tests de lectura (GetAll, GetPaginated, Search) para todos los modelos CRUD.
/// Usa MemberData para correr la misma suite sobre cada modelo.
/// </summary>
public class ReadOperationsTests : IClassFixture<DbContextFixture>
{
    private readonly DbContextFixture _fixture;

    public ReadOperationsTests(DbContextFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Each key becomes a one-element argument array, so a registry with N keys yields N cases of
    /// every theory below.
    /// </summary>
    public static IEnumerable<object[]> AllModels =>
        ModelRegistry.All.Keys.Select(k => new object[] { k });

    [Theory]
    [MemberData(nameof(AllModels))]
    public async Task GetAll_AllModels_RespectsLimit(string modelName)
    {
        var entityType = ModelRegistry.Resolve(modelName);
        using var ctx = _fixture.CreateContext();
        var repo = RepoHelper.Create(ctx, entityType);

        var records = await RepoHelper.GetAll(repo, 5);

        Assert.NotNull(records);
        // The limit is an upper bound only: a table of 12 rows must return at most 5, and an empty
        // table also passes.
        Assert.True(records.Count() <= 5, $"[{modelName}] GetAll superó el límite de 5");
    }

    [Theory]
    [MemberData(nameof(AllModels))]
    public async Task GetPaginated_AllModels_Succeeds(string modelName)
    {
        var entityType = ModelRegistry.Resolve(modelName);
        using var ctx = _fixture.CreateContext();
        var repo = RepoHelper.Create(ctx, entityType);

        var (records, total) = await RepoHelper.GetPaginated(repo, 1, 5);

        Assert.NotNull(records);
        // Only the sign of the total is checked, so an empty table reporting 0 passes.
        Assert.True(total >= 0, $"[{modelName}] total no puede ser negativo");
    }

    [Theory]
    [MemberData(nameof(AllModels))]
    public async Task Search_AllModels_NoFilters_ReturnsResults(string modelName)
    {
        var entityType = ModelRegistry.Resolve(modelName);
        using var ctx = _fixture.CreateContext();
        var repo = RepoHelper.Create(ctx, entityType);

        // Search with no filters
        var records = await RepoHelper.Search(repo, null, null);

        // With null for both filters, only a non-null result is required, so an empty sequence
        // passes.
        Assert.NotNull(records);
    }
}
