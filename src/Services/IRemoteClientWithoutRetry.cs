namespace WeldaTix.Services;

/// <summary>
/// HTTP client whose calls are not retried (client "HttpClientWithoutRetry").
/// </summary>
public interface IRemoteClientWithoutRetry : IRemoteClient
{
}
