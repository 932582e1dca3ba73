using System.Net;
using System.Net.Http.Json;

namespace Gallenia.Device.Media;

/// <summary>
/// An outgoing message handler that performs every camera control request
/// through the relay's control verb instead of opening a direct connection to
/// the camera.
/// </summary>
public sealed class CameraRelayHttpHandler : HttpMessageHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request, CancellationToken ct)
    {
        // The whole request body is buffered into memory, because the relay takes it as one byte
        // array. It is null when there is no content.
        byte[]? body = request.Content == null
            ? null
            : await request.Content.ReadAsByteArrayAsync(ct);
        CameraControlReply reply;
        // IOException covers both relay failures and invalid replies. HttpClient callers expect
        // HttpRequestException.
        try
        {
            reply = await RelayClient.PostAsync<CameraControlReply>(
                "/probe/control",
                new CameraControlRequest(
                    request.Method.Method,
                    request.RequestUri!,
                    request.Content?.Headers.ContentType?.ToString(),
                    body),
                ct);
        }
        catch (IOException ex)
        {
            // Surface the unreachable relay as the transport's own error type.
            throw new HttpRequestException("ارتباط کنترلی دوربین در دسترس نیست.", ex);
        }

        // The camera's status is passed through as sent, without checking its range.
        var response = new HttpResponseMessage((HttpStatusCode)reply.Status)
        {
            Content = new ByteArrayContent(reply.Body)
        };
        if (reply.ContentType != null)
        {
            // Unvalidated add, so a malformed camera content type does not throw.
            response.Content.Headers.TryAddWithoutValidation(
                "Content-Type", reply.ContentType);
        }
        return response;
    }
}
