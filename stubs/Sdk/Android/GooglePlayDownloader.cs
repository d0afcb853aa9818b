// Stand-in for the Google Play OBB downloader plugin: expansion files are looked for in a folder under persistentDataPath; fetching downloads nothing.
using System.IO;

public static class GooglePlayDownloader
{
    /// <summary>How many times a fetch was asked for.</summary>
    internal static int fetchRequests;
    /// <summary>The version code in the expansion file names (main.VERSION.PACKAGE.obb).</summary>
    internal static int versionCode = 1;

    /// <summary>The expansion file folder: persistentDataPath/obb/&lt;identifier&gt;.</summary>
    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(UnityEngine.Application.persistentDataPath, "obb", UnityEngine.Application.identifier ?? string.Empty);
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>The main expansion file in that folder, or null when it is not there.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        return ObbPath("main", expansionFilePath);
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return ObbPath("patch", expansionFilePath);
    }

    /// <summary>There is no store to download from: the request is only counted.</summary>
    public static void FetchOBB()
    {
        fetchRequests++;
    }

    private static string ObbPath(string kind, string expansionFilePath)
    {
        if (expansionFilePath == null)
            return null;
        string file = Path.Combine(expansionFilePath, kind + "." + versionCode + "." + UnityEngine.Application.identifier + ".obb");
        return File.Exists(file) ? file : null;
    }
}
