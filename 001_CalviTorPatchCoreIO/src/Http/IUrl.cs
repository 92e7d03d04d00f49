namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Marks the URL types: <see cref="HttpBaseUrl"/>, <see cref="HttpRelativeUrl"/> and
/// <see cref="HttpAbsoluteUrl"/>.
/// </summary>
public interface IUrl
{
}
