/*
 * Copies a source directory tree into a destination once per version string, recording that
 * version in a marker file in the destination. SeedIfNeeded first sorts the source files into two
 * groups: those missing at the destination are copied without asking, and those whose bytes differ
 * (found by FilesEqual) are listed for the caller. A single answer from the caller's callback then
 * decides whether all changed files are overwritten or all are kept. The marker is written last,
 * so an exception before that point leaves the next call to repeat the scan.
 */
namespace ELVOVEX.Libs;

public static class UserDocumentsSeeder
{
    internal const string MarkerFileName = "user_documents_version.txt";

    /// <summary>
    /// sourceRoot 配下のファイルを destRoot に初回コピーし、
    /// バージョン変更時に既存ファイルの上書きをユーザーに確認する。
    /// confirmOverwrite には変更ファイルの相対パス一覧が渡る。
    /// </summary>
    public static SeedResult SeedIfNeeded(string sourceRoot, string destRoot, string version, Func<IReadOnlyList<string>, bool> confirmOverwrite, Action<string>? log = null)
    {
        if (confirmOverwrite == null) throw new ArgumentNullException(nameof(confirmOverwrite));
        // A missing or empty source returns an all-zero result and writes no marker.
        if (string.IsNullOrEmpty(sourceRoot) || !Directory.Exists(sourceRoot))
            return default;

        string marker = Path.Combine(destRoot, MarkerFileName);
        // Matching marker text, after trimming, means this version was already seeded; any other
        // content reruns the whole scan.
        if (File.Exists(marker) && File.ReadAllText(marker).Trim() == version)
            return default;

        var copied = new List<string>();
        var modified = new List<string>();
        foreach (var srcFile in Directory.GetFiles(sourceRoot, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(sourceRoot, srcFile);
            string dstFile = Path.Combine(destRoot, rel);
            // Missing destination files are only collected here, so the callback is shown just the
            // files that differ.
            if (!File.Exists(dstFile)) { copied.Add(rel); continue; }
            if (!FilesEqual(srcFile, dstFile)) modified.Add(rel);
        }

        foreach (var rel in copied)
        {
            CopyFile(Path.Combine(sourceRoot, rel), Path.Combine(destRoot, rel));
            log?.Invoke($"新規コピー: {rel}");
        }

        int overwritten = 0, kept = 0;
        if (modified.Count > 0)
        {
            // The callback is called once and only when at least one file differs; its answer
            // applies to every modified file.
            bool overwrite = confirmOverwrite(modified);
            foreach (var rel in modified)
            {
                if (overwrite)
                {
                    CopyFile(Path.Combine(sourceRoot, rel), Path.Combine(destRoot, rel));
                    log?.Invoke($"上書き: {rel}");
                    overwritten++;
                }
                else
                {
                    log?.Invoke($"上書きしない（ユーザー選択）: {rel}");
                    kept++;
                }
            }
        }

        // Needed because with no source files the destination may not exist yet, and WriteAllText
        // requires the directory.
        Directory.CreateDirectory(destRoot);
        File.WriteAllText(marker, version);
        return new SeedResult(copied.Count, overwritten, kept);
    }

    private static void CopyFile(string source, string target)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        // Clearing attributes first lets File.Copy replace a read-only target; the second reset
        // clears a read-only attribute copied over from the source.
        if (File.Exists(target))
            File.SetAttributes(target, FileAttributes.Normal);
        File.Copy(source, target, overwrite: true);
        File.SetAttributes(target, FileAttributes.Normal);
    }

    private static bool FilesEqual(string a, string b)
    {
        var ia = new FileInfo(a);
        var ib = new FileInfo(b);
        // Different lengths decide inequality without reading any content.
        if (ia.Length != ib.Length) return false;
        using var sa = ia.OpenRead();
        using var sb = ib.OpenRead();
        var buf1 = new byte[81920];
        var buf2 = new byte[81920];
        while (true)
        {
            int r1 = sa.Read(buf1, 0, buf1.Length);
            // Lengths are equal, so reaching the end of a at a chunk boundary means every byte
            // matched.
            if (r1 == 0) return true;
            int read = 0;
            // Read may return fewer bytes than asked, so b is read until it fills the same count
            // as a's chunk; an early end means b ended first.
            while (read < r1)
            {
                int r2 = sb.Read(buf2, read, r1 - read);
                if (r2 == 0) return false;
                read += r2;
            }
            if (!buf1.AsSpan(0, r1).SequenceEqual(buf2.AsSpan(0, read))) return false;
        }
    }

    public readonly record struct SeedResult(int Copied, int Overwritten, int Kept);
}
