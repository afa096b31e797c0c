namespace WeldaTix.Services;

/// <summary>
/// HTTP client whose calls are retried (client "HttpClientWithRetry").
/// </summary>
public interface IRemoteClientWithRetry : IRemoteClient
{
}
