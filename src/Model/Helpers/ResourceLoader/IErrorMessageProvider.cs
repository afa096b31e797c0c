/*
 * Contract that maps a code string to a message string.
 */
namespace WeldaTix.Model.Helpers.ResourceLoader;

public interface IErrorMessageProvider
{
    string GetMessage(string code);
}
