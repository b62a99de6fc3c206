/*
 * Runs a full create, read, update, delete and re-read cycle for each model listed in
 * WriteFixtures, carrying the new row's id from one step to the next. Every step opens its own
 * context from the shared fixture inside its own block, so each read goes through a fresh context
 * rather than one already tracking the entity. The steps depend on this order: update and delete
 * target the id returned by create, and the final lookup expects null once the row is gone. A
 * failed assertion ends the cycle early, so a row created before a later failure is left in the
 * database.
 */
using Xunit;
using DynamicCrud.Tests.Fixtures;
using ServicesDAO.Repositories;

namespace DynamicCrud.Tests;

/// <summary>
/// Tests de escritura (Create + GetById + Update + Delete) para un conjunto
/// representativo de modelos. Los modelos aquí se limitan a los que tienen
/// campos mínimos obligatorios bien conocidos para no depender de FK externas.
///
/// Modelos seleccionados:
///   region          — regionName string simple
///   periodicity     — name string
///   exp_category    — expositionCategoryName string
///   status_type     — name string + active bool
/// </summary>
public class WriteOperationsTests : IClassFixture<DbContextFixture>
{
    private readonly DbContextFixture _fixture;

    public WriteOperationsTests(DbContextFixture fixture)
    {
        _fixture = fixture;
    }

    // Datos de prueba por modelo: campo y valor a crear/actualizar
    public static IEnumerable<object[]> WriteFixtures =>
    [
        // [modelName, createData, updateData]
        new object[] {
            "region",
            new Dictionary<string, object?> { ["regionName"] = "test-region-crud" },
            new Dictionary<string, object?> { ["regionName"] = "test-region-crud-upd" }
        },
        new object[] {
            "periodicity",
            new Dictionary<string, object?> { ["name"] = "test-period-crud" },
            new Dictionary<string, object?> { ["name"] = "test-period-crud-upd" }
        },
        new object[] {
            "exp_category",
            new Dictionary<string, object?> { ["expositionCategoryName"] = "test-cat-crud" },
            new Dictionary<string, object?> { ["expositionCategoryName"] = "test-cat-crud-upd" }
        },
        new object[] {
            "status_type",
            new Dictionary<string, object?> { ["name"] = "test-status-crud", ["active"] = true },
            new Dictionary<string, object?> { ["name"] = "test-status-crud-upd" }
        },
    ];

    /// <summary>
    /// Each fixture row supplies the model name, the create values and the update values. The
    /// status_type update omits active, so that payload sends only name.
    /// </summary>
    [Theory]
    [MemberData(nameof(WriteFixtures))]
    public async Task Create_Update_Delete_FullCycle(string modelName,
        Dictionary<string, object?> createData,
        Dictionary<string, object?> updateData)
    {
        var entityType = ModelRegistry.Resolve(modelName);

        // ── Create ──────────────────────────────────────────────────────────
        object? insertedId;
        {
            using var ctx = _fixture.CreateContext();
            var repo = RepoHelper.Create(ctx, entityType);
            // The second tuple element is discarded, and createDetail is used only in the failure
            // message.
            var (createOk, _, id, createDetail) = await RepoHelper.CreateRecord(repo, createData);

            Assert.True(createOk, $"[{modelName}] Create falló: {createDetail}");
            Assert.NotNull(id);
            insertedId = id;
        }

        // Convert.ToInt32 accepts whatever boxed numeric type create returns, so a long 42 becomes
        // int 42. A value beyond int range would throw OverflowException.
        int newId = Convert.ToInt32(insertedId);

        // ── GetById ─────────────────────────────────────────────────────────
        {
            using var ctx = _fixture.CreateContext();
            var repo = RepoHelper.Create(ctx, entityType);
            var found = await RepoHelper.GetById(repo, newId);
            Assert.NotNull(found);
        }

        // ── Update ──────────────────────────────────────────────────────────
        {
            using var ctx = _fixture.CreateContext();
            var repo = RepoHelper.Create(ctx, entityType);
            var (updateOk, _, updateStatus) = await RepoHelper.Update(repo, newId, updateData);

            // updateStatus is used only to explain a failure. The check relies on updateOk alone.
            Assert.True(updateOk, $"[{modelName}] Update falló (status={updateStatus})");
        }

        // ── Delete ──────────────────────────────────────────────────────────
        {
            using var ctx = _fixture.CreateContext();
            var repo = RepoHelper.Create(ctx, entityType);
            var (deleteOk, deleteMsg) = await RepoHelper.Delete(repo, newId);

            Assert.True(deleteOk, $"[{modelName}] Delete falló: {deleteMsg}");
        }

        // ── Verificar eliminación ────────────────────────────────────────────
        {
            using var ctx = _fixture.CreateContext();
            var repo = RepoHelper.Create(ctx, entityType);
            var notFound = await RepoHelper.GetById(repo, newId);
            // Reading through a context opened after the delete confirms that the row is absent
            // from the database, not just from a change tracker.
            Assert.Null(notFound);
        }
    }
}
