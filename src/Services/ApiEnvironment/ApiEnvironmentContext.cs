/*
 * Holds the API target: a base URL, a production flag and a display name taken from a type string.
 * A blank explicit URL selects the built-in production address and sets IsProd. Any other URL is
 * used as given, whatever the type says.
 */
using System;

namespace WeldaTix.Services.ApiEnvironment;

public sealed class ApiEnvironmentContext
{
    private const string ProdBaseUrl = "https://app-prod-api.example/";
    private string type;

    public Uri BaseUrl { get; }
    public bool IsProd { get; }
    public bool IsNonProduction => !IsProd;
    /// <summary>
    /// The comparison ignores case, so lowercase names such as dev from the parser's regex match
    /// count as well as the enum spellings Dev and Localhost.
    /// </summary>
    public bool IsDevLike  => string.Equals(type, ApiEnvironmentType.Dev.ToString(), StringComparison.OrdinalIgnoreCase) || string.Equals(type, ApiEnvironmentType.Localhost.ToString(), StringComparison.OrdinalIgnoreCase);

    public string EnvironmentName => Capitalize(type);

    public ApiEnvironmentContext(string type, string explicitUrl)
    {
        IsProd = string.IsNullOrWhiteSpace(explicitUrl);  // explicitUrl vide -> prod toujours
  
        this.type = type;
        
        BaseUrl = string.IsNullOrWhiteSpace(explicitUrl) ? new Uri(ProdBaseUrl) : new Uri(explicitUrl);
    }
    private static string Capitalize(string value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        // For example, test becomes Test, and null or empty input gives an empty string.
        return char.ToUpperInvariant(value[0]) + value.Substring(1);
    }
}
