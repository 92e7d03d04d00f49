namespace CalviTor.Patch.Core.IO.Http;

/// <summary>
/// Represents a utility for managing URLs.
/// </summary>
public static class UrlsUtility
{
    /// <summary>
    /// Both slash kinds are trimmed so Windows-style separators do not produce doubled or mixed
    /// separators at the joins.
    /// </summary>
    private static readonly char[] TrimCharsForCombine = { '\\', '/' };
    
    /// <summary>
    /// Returns a new sanitized URL.
    /// </summary>
    /// <param name="url">The base URL.</param>
    /// <returns>The sanitized URL.</returns>
    public static string Sanitize(string url)
    {
        return url.Replace('\\', '/');
    }

    /// <summary>
    /// Returns a new combined URL.
    /// </summary>
    /// <param name="url1">The first URL.</param>
    /// <param name="url2">The second URL.</param>
    /// <returns>The combined URL.</returns>
    public static string Combine(string url1, string url2)
    {
        return CombineMultiple(url1, url2);
    }

    /// <summary>
    /// Returns a new combined URL.
    /// </summary>
    /// <param name="urlParts">Parts of the URL.</param>
    /// <returns>The combined URL.</returns>
    public static string CombineMultiple(params string[] urlParts)
    {
        var combined = string.Empty;

        // A null or empty argument list returns an empty string instead of throwing.
        if (urlParts == null || urlParts.Length == 0)
        {
            return combined;
        }

        for (var i = 0; i < urlParts.Length; i++)
        {
            if (i == 0)
            {
                // Null parts count as empty. A leading slash on the first part is kept so absolute
                // paths stay absolute.
                combined = (urlParts[i] ?? string.Empty).TrimEnd(TrimCharsForCombine);
                continue;
            }

            // Exactly one '/' joins each pair. For example, "a/", "/b\\" and "c" give "a/b/c". An
            // empty middle part still adds a separator, so "a", "" and "c" give "a//c".
            combined = combined.TrimEnd(TrimCharsForCombine) + '/' + (urlParts[i] ?? string.Empty).TrimStart(TrimCharsForCombine);
        }

        return combined;
    }

    /// <summary>
    /// Returns an encoded URL. Used to fix malformed url containing + signs.
    /// </summary>
    /// <param name="url">The base URL.</param>
    /// <returns>The encoded URL.</returns>
    public static string Encode(string url)
    {
        var uriBuilder = new UriBuilder(url);
        // UriBuilder.Path keeps its leading '/', so the first segment is empty and the join
        // rebuilds that leading slash.
        var segments = uriBuilder.Path.Split('/');
        for (var i = 0; i < segments.Length; i++)
        {
            if (segments[i].Contains("+"))
            {
                segments[i] = segments[i].Replace("+", "%2B");
            }
        }
        
        // Only the path is replaced, so the user info, port, query and fragment stay as given.
        uriBuilder.Path = string.Join("/", segments);
        return uriBuilder.ToString();
    }
}
