/*
 * Derives an environment type name from an API URL, trying a dash-name-dash-api pattern first and
 * then keyword search.
 */
using System.Text.RegularExpressions;

namespace WeldaTix.Services.ApiEnvironment;

public static class ApiEnvironmentParser
{
    public static string Parse(string url)
    {
        // Example: a host containing -Test-api matches and returns test. Results from this path
        // are lowercase, unlike the enum names the fallback returns.
        var match = Regex.Match(url, @"-([a-z]+)-api", RegexOptions.IgnoreCase);

        if (match.Success)
            return match.Groups[1].Value.ToLowerInvariant();

        return ParseFallback(url);
    }
    
    private static string ParseFallback(string url)
    {
        var lower = url.ToLowerInvariant();

        // Localhost is checked before dev, so a URL containing both gives Localhost.
        if (lower.Contains("localhost"))
            return ApiEnvironmentType.Localhost.ToString();

        if (lower.Contains("dev"))
            return ApiEnvironmentType.Dev.ToString();
       
        return ApiEnvironmentType.Unknown.ToString();
    }
}
