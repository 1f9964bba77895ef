namespace ELVOVEX.Libs
{
    /// <summary>
    /// ElvovexDataStore — machine / property / sim-work 保存先を一元管理するユーティリティクラス。
    ///
    /// ディレクトリ構造:
    ///   %USERPROFILE%\Documents\IxneRa\
    ///     machines\    ← *.XMLMachine（マシン定義ファイル）
    ///     property\    ← プロパティファイル
    ///     samples\     ← サンプルファイル
    ///     SimWork\     ← シミュレーション保存ファイル（*.pv.xml など）
    /// </summary>
    public class ElvovexDataStore
    {
        /// <summary>
        /// プロパティファイルの前提フォルダ。
        /// </summary>
        public static string DocumentAppFolder()
        {
            string documentsPath =
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // Every other folder is built under this one, so changing this name moves machines,
            // property, samples and SimWork together.
            return System.IO.Path.Combine(documentsPath, "SakiMotionPath");
        }

        /// <summary>
        /// プロパティファイルフォルダを返す。
        /// 例: Documents\IxneRa\property
        /// </summary>
        public static string PropertyFolder()
        {
            return System.IO.Path.Combine(DocumentAppFolder(), "property");
        }

        /// <summary>
        /// machine ファイル保存フォルダを返す（全プロファイル共通）。
        /// </summary>
        public static string MachinesFolder()
        {
            return System.IO.Path.Combine(DocumentAppFolder(), "machines");
        }
        /// <summary>
        /// 新スキーマ（CamPropertyData2）プレビューの保存ファイル。kind = machines / tools / paths
        /// </summary>
        public static string PreviewFilePath(string kind)
        {
            return System.IO.Path.Combine(PropertyFolder(), PropertyProfile + ".preview." + kind + ".dat");
        }
        public static string SamplesFolder()
        {
            return System.IO.Path.Combine(DocumentAppFolder(), "samples");
        }


        /// <summary>
        /// sim-work ファイル保存フォルダを返す（どのプロファイル起動中でも同じ）。
        /// </summary>
        public static string SimWorkFolder()
        {
            return System.IO.Path.Combine(DocumentAppFolder(), "SimWork");
        }
        /// <summary>
        /// 利用可能なプロファイル名一覧（表示順）。
        /// </summary>
        public static readonly string[] PropertyProfiles = { "user", "demo1", "demo2", "demo3" };
        /// <summary>
        /// 現在起動中のプロファイル名（既定: "user"）。
        /// </summary>
        public static string PropertyProfile { get; set; } = DefaultPropertyProfile;
        /// <summary>起動時に指定がなかった場合の既定プロファイル名。</summary>
        public const string DefaultPropertyProfile = "user";
    }
}
