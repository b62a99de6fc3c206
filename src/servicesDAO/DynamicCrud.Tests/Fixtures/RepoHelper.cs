/*
 * Lets tests drive the generic repository when the entity type is known only as a Type at runtime.
 * Create closes BaseRepository<> over that type, and the other helpers look up a repository method
 * by name, invoke it with positional arguments, await the returned task and read its result
 * through dynamic. Element names of the returned tuples can't be used through reflection, so
 * fields are read as Item1, Item2 and so on and repacked into named tuples. The object returned by
 * Create is the expected first argument to every other helper.
 */
using System.Collections;
using System.Reflection;

namespace DynamicCrud.Tests.Fixtures;

internal static class RepoHelper
{
    internal static object Create(
        ServicesDAO.Data.CloudServicesDbContext ctx, Type entityType)
    {
        var repoType = typeof(ServicesDAO.Repositories.BaseRepository<>)
            .MakeGenericType(entityType);
        // The context is the only constructor argument, so Activator must find a public
        // constructor that accepts it.
        return Activator.CreateInstance(repoType, ctx)!;
    }

    internal static async Task<(bool Success, string Message,
                                  object? Data, string? Error)>
        CreateRecord(object repo, Dictionary<string, object?> data)
    {
        var task = (Task)repo.GetType().GetMethod("Create")!
                             .Invoke(repo, [data])!;
        // Awaiting the non-generic Task waits for completion, so reading Result afterwards doesn't
        // block.
        await task;
        dynamic r = ((dynamic)task).Result;
        return (r.Item1, r.Item2, r.Item3, r.Item4);
    }

    internal static async Task<object?> GetById(object repo, object id)
    {
        var task = (Task)repo.GetType().GetMethod("GetById")!
                             .Invoke(repo, [id, null])!;
        await task;
        return ((dynamic)task).Result;
    }

    internal static async Task<(bool Success, string Message, string? Error)>
        Update(object repo, object id, Dictionary<string, object?> data)
    {
        var task = (Task)repo.GetType().GetMethod("Update")!
                             .Invoke(repo, [id, data])!;
        await task;
        dynamic r = ((dynamic)task).Result;
        return (r.Item1, r.Item2, r.Item3);
    }

    internal static async Task<(bool Success, string Message)>
        Delete(object repo, object id)
    {
        var task = (Task)repo.GetType().GetMethod("Delete")!
                             .Invoke(repo, [id])!;
        await task;
        dynamic r = ((dynamic)task).Result;
        return (r.Item1, r.Item2);
    }

    internal static async Task<IEnumerable<object>>
        GetAll(object repo, int limit = 1_000)
    {
        var task = (Task)repo.GetType().GetMethod("GetAll")!
                             .Invoke(repo, [null, limit])!;
        await task;
        dynamic r = ((dynamic)task).Result;
        return ((IEnumerable)r).Cast<object>();
    }

    internal static async Task<(IEnumerable<object> Items, int Total)>
        GetPaginated(object repo, int page, int pageSize)
    {
        var task = (Task)repo.GetType().GetMethod("GetPaginated")!
                             .Invoke(repo, [page, pageSize, null, null, null])!;
        await task;
        dynamic r = ((dynamic)task).Result;
        // Item2 is cast to int so the tuple's Total has a static type rather than dynamic.
        return (((IEnumerable)r.Item1).Cast<object>(), (int)r.Item2);
    }

    internal static async Task<IEnumerable<object>> Search(
        object repo,
        IEnumerable<ServicesDAO.Repositories.FilterCondition>? and = null,
        IEnumerable<ServicesDAO.Repositories.FilterCondition>? or  = null)
    {
        var task = (Task)repo.GetType().GetMethod("Search")!
                             .Invoke(repo, [and, or, null])!;
        await task;
        dynamic r = ((dynamic)task).Result;
        return ((IEnumerable)r).Cast<object>();
    }
}
