/*
 * Five environment types; their ToString names serve as the type strings that are parsed and
 * compared.
 */
namespace WeldaTix.Services.ApiEnvironment;

public enum ApiEnvironmentType
    {
        Prod,
        Test,
        Dev,
        Localhost,
        Unknown
    }
