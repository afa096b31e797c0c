/*
 * Contract that runs an action without returning a result or task.
 */
using System;

namespace WeldaTix.Services;

public interface IAsyncTaskExecutor
{
    void ExecuteAsync(Action action);
}
