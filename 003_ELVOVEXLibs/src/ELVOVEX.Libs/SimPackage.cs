/*
 * Describes a simulation export and handles the files behind it. SimPackage is the manifest,
 * written to and read from XML through XmlHelper. SimPackageIO builds file names from a sanitized
 * simulation name, keeps one working folder per name under the simulation work folder, zips such a
 * folder into a package and unpacks a package back into it. Unpacking first wipes the working
 * folder of the same name and then returns the path of the manifest found there.
 */
using System;
using System.IO;

namespace ELVOVEX.Libs
{
    [Serializable]
    public class SimPackage
    {
        public string FormatVersion { get; set; } = "1.0";
        public string GCodeFileName { get; set; }
        public MachineData Machine { get; set; }

        public string Import3dmFileName { get; set; }
        public string SourceDocument { get; set; }
        public string ExportedUtc { get; set; }

        public void SaveToXml(string path) => XmlHelper.SaveToXml(path, this);

        public static SimPackage LoadFromXml(string path) =>
            XmlHelper.LoadFromXml<SimPackage>(path);
    }

    /// <summary>
    /// シミュレーションエクスポートの共通I/O
    /// 作業ディレクトリは常に一時領域 (USER/work/sim)。
    /// </summary>
    public static class SimPackageIO
    {
        /// <summary>zip パッケージ拡張子</summary>
        public const string ZipPackageExt = ".smpsim_z";

        /// <summary>マニフェスト拡張子</summary>
        public const string ManifestExt = ".smpsim";

        public const string GCodeSuffix = ".gcode.txt";
        public const string GeometrySuffix = ".3dm";

        /// <summary>ファイル名として安全な形にサニタイズ</summary>
        public static string SanitizeName(string simName)
        {
            // Blank or null names fall back to "sim", and every character the platform forbids in
            // file names becomes '_', so "a/b" gives "a_b".
            if (string.IsNullOrWhiteSpace(simName)) return "sim";
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] chars = simName.Trim().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0) chars[i] = '_';
            }
            string s = new string(chars).Trim();
            return s.Length == 0 ? "sim" : s;
        }

        /// <summary>展開先 = USER/work/sim/&lt;name&gt;</summary>
        public static string WorkDirForName(string simName)
        {
            // The same sanitizing is used here and in the file name helpers, so a given simName
            // always leads to the same folder and file names.
            return Path.Combine(ElvovexDataStore.SimWorkFolder(), SanitizeName(simName));
        }

        /// <summary>作業ディレクトリを作り直して(中身は捨てる)パスを返す</summary>
        public static string PrepareWorkDir(string simName)
        {
            string dir = WorkDirForName(simName);
            // The folder is deleted recursively with everything in it, so any earlier contents for
            // that name are lost.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>sim.smpsim のパス</summary>
        public static string ManifestPath(string workDir, string simName)
            => Path.Combine(workDir, SanitizeName(simName) + ManifestExt);

        public static string GCodeFileName(string simName) => SanitizeName(simName) + GCodeSuffix;
        public static string GeometryFileName(string simName) => SanitizeName(simName) + GeometrySuffix;

        /// <summary>作業ディレクトリ配下を zip 化 (組み込みの .NET 圧縮を利用)</summary>
        public static void ZipDir(string workDir, string zipPath)
        {
            // ZipFile.CreateFromDirectory throws when the target file exists, so an old package is
            // removed first; the parent folder is created when the path names one.
            if (File.Exists(zipPath)) File.Delete(zipPath);
            string dir = Path.GetDirectoryName(zipPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // Entries are stored relative to workDir, without the folder itself as a root entry,
            // which lets UnzipToWork extract straight into a fresh folder.
            System.IO.Compression.ZipFile.CreateFromDirectory(workDir, zipPath);
        }

        /// <summary>zip を作業ディレクトリへ展開し、マニフェストのパスを返す</summary>
        public static string UnzipToWork(string zipPath)
        {
            // The working folder comes from the package file name, not from anything inside the
            // zip, so the manifest inside may carry a different name.
            string simName = Path.GetFileNameWithoutExtension(zipPath); // sim.smpsim_z -> sim
            // The folder is emptied and recreated before extraction, because ExtractToDirectory
            // fails on files that already exist.
            string dir = PrepareWorkDir(simName);
            System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, dir);
            string manifest = FindManifestXml(dir);
            if (manifest == null) throw new ElvovexException("パッケージ内にマニフェスト(.smpsim)が見つかりません: " + zipPath);
            return manifest;
        }

        /// <summary>zip パッケージ (.smpsim_z) 判定</summary>
        public static bool IsZipPackage(string path)
        {
            return !string.IsNullOrEmpty(path)
                && path.EndsWith(ZipPackageExt, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>ディレクトリ内のマニフェスト(.smpsim)を見つける (zip は除外)</summary>
        public static string FindManifestXml(string workDir)
        {
            // Only the top level is searched, and any match ending in the zip extension is
            // skipped. The first remaining match is returned, and GetFiles gives no guaranteed
            // order when there are several.
            string[] files = Directory.GetFiles(workDir, "*" + ManifestExt, SearchOption.TopDirectoryOnly);
            foreach (string f in files)
            {
                if (!f.EndsWith(ZipPackageExt, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }
    }
}
