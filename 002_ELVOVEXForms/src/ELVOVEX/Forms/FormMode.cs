namespace ELVOVEX.Forms
{
    /// <summary>
    /// プロパティ画面の開き方（表示するタブ ＋ 操作モード）。
    /// 旧名（CAM パネル・パス生成から使う名前）は同じビットの別名。
    /// </summary>
    [Flags]
    public enum FormMode
    {
        None = 0,
        // 表示するタブ
        Machine = 1,
        Tool = 2,
        Path = 4,
        // 操作モード
        ModeOneShotDataBrowse = 8,    // 参照のみ（切替・操作ボタンなし）
        ModeManage = 16,              // 一覧選択＋変更・複製・削除・使用
        EnableMachineSubDivide = 32,  // パス生成前の確認（機械の細分割を有効にして開く）
        // 全体管理（全タブ＋管理）
        ManagementAll = Machine | Tool | Path | ModeManage,

        // 旧名
        MachineConfig = Machine,
        ToolEditor = Tool,
        RoughingConfig = Path,
        Select = ModeOneShotDataBrowse,   // 個別データの確認
        Edit = ModeManage,                // 一覧の編集
        ButtonEnable = ManagementAll,     // パス生成前の確認：全タブで操作ボタン有効
    }
}
