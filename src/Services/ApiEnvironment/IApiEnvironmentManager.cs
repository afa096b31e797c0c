/*
 * Contract exposing the current API environment context as a read-only property.
 */
namespace WeldaTix.Services.ApiEnvironment;

public interface IApiEnvironmentManager
    {
        ApiEnvironmentContext Current { get; }
    }
