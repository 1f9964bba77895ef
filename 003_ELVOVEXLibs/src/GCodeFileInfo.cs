namespace ELVOVEX.Libs
{
    /// <summary>
    /// GCode ファイルのメタ情報。ファイルパスと MachineData を
    /// 紐付けて保持するだけのデータホルダ。
    /// </summary>
    public class GCodeFileInfo
    {
        /// <summary>書き出し先のパス。</summary>
        public string FilePath { get; set; }

        /// <summary>このファイルに対応する MachineData のインスタンス</summary>
        public MachineData Machine { get; set; }

        /// <summary>
        /// Leaves FilePath and Machine null until they are assigned.
        /// </summary>
        public GCodeFileInfo()
        {
        }

        public GCodeFileInfo(string filePath, MachineData machine)
        {
            FilePath = filePath;
            Machine = machine;
        }
    }
}
