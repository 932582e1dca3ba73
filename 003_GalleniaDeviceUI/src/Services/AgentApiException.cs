/*
 * An exception that pairs its message with an integer status code.
 */
namespace Gallenia.Device.UI.Services;

public sealed class AgentApiException : Exception
{
    public AgentApiException(string message, int statusCode) : base(message)
    {
        StatusCode = statusCode;
    }

    public int StatusCode { get; }
}
