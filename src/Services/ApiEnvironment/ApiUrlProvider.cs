/*
 * Reads the API URL from a process environment variable; the result is null when the variable is
 * unset.
 */
using System;

namespace WeldaTix.Services.ApiEnvironment;

public static class ApiUrlProvider
{
    public static string GetApiUrl()
    {
        return Environment.GetEnvironmentVariable("CAMREPORTAI_CENTRAL_API_URL");
    }
}
