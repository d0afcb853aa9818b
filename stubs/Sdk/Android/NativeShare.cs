// Stand-in for the NativeShare plugin: records what would go to the system share sheet.
using System.Collections.Generic;
using System.IO;

public class NativeShare
{
    /// <summary>Each share made: its files, subject and text.</summary>
    internal static readonly List<NativeShare> shared = new List<NativeShare>();

    internal readonly List<string> files = new List<string>();
    internal readonly List<string> mimes = new List<string>();
    internal string subject = string.Empty;
    internal string text = string.Empty;

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
        {
            files.Add(filePath);
            mimes.Add(mime);
        }
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject ?? string.Empty;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text ?? string.Empty;
        return this;
    }

    public void Share()
    {
        if (files.Count == 0 && subject.Length == 0 && text.Length == 0)
            return;
        shared.Add(this);
    }
}
