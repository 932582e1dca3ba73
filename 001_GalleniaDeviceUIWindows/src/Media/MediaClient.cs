/*
 * Declares a media descriptor record (URL, codec, transcoding and audio flags) and an exception
 * that can carry an HTTP status.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Channels;

namespace Gallenia.Device.UI.Windows.Media;

internal sealed record MediaTicket(string Url, string Codec, bool Transcoding, bool Audio);

internal sealed class MediaException : Exception
{
    public MediaException(string message, HttpStatusCode? status = null)
        : base(message)
    {
        Status = status;
    }

    /// <summary>
    /// Null whenever the constructor was given no status.
    /// </summary>
    public HttpStatusCode? Status { get; }
}
