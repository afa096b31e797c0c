/*
 * Builds the environment context once, in the constructor, from the configured URL, so Current
 * stays fixed for the manager's lifetime.
 */
namespace WeldaTix.Services.ApiEnvironment;

public sealed class ApiEnvironmentManager : IApiEnvironmentManager
{
    public ApiEnvironmentContext Current { get; }

    public ApiEnvironmentManager()
    {
        Current = BuildContext();
    }

    private ApiEnvironmentContext BuildContext()
    {
        var url = ApiUrlProvider.GetApiUrl();

        // A missing or blank URL skips parsing and gives the Prod type.
        if (string.IsNullOrWhiteSpace(url))
            return new ApiEnvironmentContext(ApiEnvironmentType.Prod.ToString(), url);

        var type = ApiEnvironmentParser.Parse(url);

        return new ApiEnvironmentContext(type, url);
    }
}
