/*
 * Path helpers that turn relative names into absolute paths and back, plus two default folders.
 * GetAbsolutePath returns null instead of throwing. ConvertToRelativePath reports success as a
 * bool and lets path-resolution errors propagate.
 */
using System;
using System.IO;

namespace ELVOVEX.Libs
{
    public static class ElvovexUtilsFile
    {
        /// <summary>
        /// Returns null for null or empty input, or when combining or resolving the path throws.
        /// With base C:\work, sub\a.nc gives C:\work\sub\a.nc and ..\a.nc gives C:\a.nc.
        /// </summary>
        public static string GetAbsolutePath(string base_path, string rel_path_name)
        {
            if (string.IsNullOrEmpty(base_path) || string.IsNullOrEmpty(rel_path_name))
            {
                return null;
            }
            try
            {
                return Path.GetFullPath(Path.Combine(base_path, rel_path_name));
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static bool IsAbsolutePath(string fn)
        {
            return Path.IsPathRooted(fn);
        }

        // src_path_file_name の絶対パスを base_path からの相対パス表現に変換する
        // 変換に成功すれば true、成功しなければ false を返す
        // sub dir 表現のみ .. 表現はサポートしない
        public static bool ConvertToRelativePath(string src_path_file_name, string base_path, out string relative_path_file_name)
        {

            // 出力初期化
            relative_path_file_name = "";

            // 引数チェック
            if (string.IsNullOrEmpty(src_path_file_name) || string.IsNullOrEmpty(base_path))
            {
                return false;
            }

            // パス区切りの正規化とフルパス化
            string fullSrcPath = Path.GetFullPath(src_path_file_name).TrimEnd(Path.DirectorySeparatorChar);
            // Trailing separators are trimmed so that exactly one separator can be appended for
            // the prefix test.
            string fullBasePath = Path.GetFullPath(base_path).TrimEnd(Path.DirectorySeparatorChar);

            // src_path_file_name が base_path 以下にあるかを判定
            // fullBasePath: ターゲット側, fullSrcPath: 比較側(クエリ側)
            // fullBasePath がルートの場合や、src_path_file_name の途中に fullBasePath と同じ部分文字列がたまたまあった場合の
            // 誤検知を防ぐため、完全なディレクトリ階層の前方一致で判定する

            if (!fullSrcPath.StartsWith(fullBasePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                // Outside the base, including when src equals the base itself, the out value is
                // the unchanged input. Empty arguments leave it as "".
                relative_path_file_name = src_path_file_name;
                return false;
            }

            // UriによるパスからのURI化（文字コードを自動で % エンコードしてくれる）
            Uri baseUri = new Uri(fullBasePath + Path.DirectorySeparatorChar);
            Uri fileUri = new Uri(fullSrcPath);

            // 相対パスを取得させる
            Uri relativeUri = baseUri.MakeRelativeUri(fileUri);

            // % エンコードされた表現を元の文字列に戻し、
            // さらにOS標準のセパレータに置換
            relative_path_file_name = Uri.UnescapeDataString(
                relativeUri.ToString().Replace('/', Path.DirectorySeparatorChar));

            return true;
        }
        /// <summary>
        /// Both this method and GetWorkFileDir return the current user's desktop folder.
        /// </summary>
        public static string GetGCodeDir()
        {
            // デスクトップのパスを直接生成して返却
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
        public static string GetWorkFileDir()
        {
            // デスクトップのパスを直接生成して返却
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
    }
}
