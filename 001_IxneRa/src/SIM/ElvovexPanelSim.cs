/*
 * Lets the SIM panel build simulation blocks from geometry, place or remove machine block
 * instances, and drive a Scintilla G-code editor with its own syntax highlighting and
 * execution-line markers. DefineSimBlockAllVisible copies the visible, unlocked objects into a
 * block and hides the originals in an unnamed group. That group's index, _simAutoSelectGroupIdx,
 * is what RestoreSimAutoSelectObjects, SimAutoSelectObjects and UndefSimBlock read back. G-code
 * flows from LoadFile through LoadGCode_ToPlugin into the plugin's GCodeText, and then
 * UpdateGCodeText splits it into GLines and parses it into GCodeSim's blocks. During playback,
 * HighlightCurrentExecGCode and ResetUnderline share the _PrevStart, _PrevLength and
 * _PrevUnderline fields, and _gcodeStyleRefreshQueued merges bursts of restyle requests into one
 * pass.
 */
namespace IxneRa
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using ELVOVEX.Forms;
    using ELVOVEX.Libs;

    public partial class SIMPanel : System.Windows.Forms.UserControl, IxneRa.SIMPanelIntf
    {
        // 制御ブロック名 → 対応するボタンのマップ
        // BlockManager のブロック名から動的初期化する
        private System.Collections.Generic.Dictionary<string, System.Windows.Forms.Button> BlockNameButtonMap
        {
            // The map is built once, on first access, from the plugin's BlockManager and then
            // cached. Later changes to block names are not picked up. The slots are fixed: Work
            // item 0, Axis items 0 to 8 in X, Y, Z, A, B, C, U, V, W order, and Base item 0. The
            // Axis collection must therefore hold at least nine items. Because the collection
            // initializer calls Add, two identical block names make Dictionary throw
            // ArgumentException.
            get
            {
                if (_blockNameButtonMap == null)
                {
                    var m = PlugIn.BlockManager;
                    _blockNameButtonMap = new System.Collections.Generic.Dictionary<string, System.Windows.Forms.Button>
                    {
                        { m.Work.Items[0].BlockName,  BtnWork    },
                        { m.Axis.Items[0].BlockName,  BtnX       },
                        { m.Axis.Items[1].BlockName,  BtnY       },
                        { m.Axis.Items[2].BlockName,  BtnZ       },
                        { m.Axis.Items[3].BlockName,  BtnA       },
                        { m.Axis.Items[4].BlockName,  BtnB       },
                        { m.Axis.Items[5].BlockName,  BtnC       },
                        { m.Axis.Items[6].BlockName,  BtnU       },
                        { m.Axis.Items[7].BlockName,  BtnV       },
                        { m.Axis.Items[8].BlockName,  BtnW       },
                        { m.Base.Items[0].BlockName,  BtnAddAsBase },
                    };
                }
                return _blockNameButtonMap;
            }
        }

        // ブロック名から対応するボタンを返す
        private Button Button_From_BlockName(string blockName)
        {
            // An unknown name throws instead of returning null, so callers never receive a null
            // button.
            if (BlockNameButtonMap.TryGetValue(blockName, out var btn)) return btn;
            throw new System.Exception("Button_From_BlockName: Unknown block name: " + blockName);
        }
        /// <summary>
        /// ELVOVEX_SIM の子レイヤー（WORK_LAYER）に表示中の図形をコピーして
        /// そのブロック定義に使用する
        /// ブロック定義後に元の図形を非表示にする
        /// </summary>
        private void DefineSimBlockAllVisible(object sender)
        {
            // Without a machine to simulate nothing is copied and the document is left untouched.
            if (this.MachineSim == null)
            {
                RhUtils.Error("DefineSimBlockAllVisible() MachineSim == null");
                return;
            }

            // Simulation display is switched off first, as in DefineSimBlock and UndefSimBlock,
            // before any document objects are read or copied.
            SetSimulationEnable(false, false);
            var blockData = this.BlockNameGuid_From_Button(sender);

            // 表示中の図形を取得（ロック中のオブジェクトは除外）
            RhUtils.DebugStr("SimAutoSelectAll: 表示中の全図形を自動選択してブロック定義します。" + blockData.BlockName);
            // Hidden or locked objects are excluded, so only what the user currently sees and can
            // edit becomes part of the block.
            var visibleObjects = Doc.Objects
                .Where(o => !o.IsHidden && !o.IsLocked)
                .ToArray();
            if (visibleObjects.Length == 0)
            {
                RhUtils.Error("DefineSimBlockAllVisible() 表示中のオブジェクトがありません");
                return;
            }

            // If the ELVOVEX_SIM layer is not found and a negative index comes back,
            // CreateOrGetChildLayer treats the child name as a top-level full path.
            var parentIdx = RhUtils.FindLayerIndex(Doc, "ELVOVEX_SIM");
            // コピー先の子レイヤーを作成（既存なら再利用）
            var destLayerIdx = CreateOrGetChildLayer(Doc, parentIdx, SimWorkLayerName, System.Drawing.Color.Cyan);
            if (destLayerIdx < 0)
            {
                RhUtils.Error("DefineSimBlockAllVisible() WORK_LAYER の作成に失敗しました");
                return;
            }

            // SourceLayerIndex → DestLayer（子レイヤー）の変換マップ
            var layerMap = new System.Collections.Generic.Dictionary<int, int>();

            // コピー作成
            var copiedGuids = new System.Collections.Generic.List<System.Guid>();

            // The first pass creates one child layer under WORK_LAYER for each distinct source
            // layer, copying that layer's name and colour. For example, objects on layers 3, 3 and
            // 7 give two entries, {3→a, 7→b}. The lookup is by full path, so two source layers
            // with the same short name share one child.
            foreach (var src in visibleObjects)
            {
                var srcLayerIdx = src.Attributes.LayerIndex;
                if (!layerMap.ContainsKey(srcLayerIdx))
                {
                    var srcLayer = Doc.Layers[srcLayerIdx];
                    var child = CreateOrGetChildLayer(Doc, destLayerIdx, srcLayer.Name, srcLayer.Color);
                    if (child >= 0) layerMap[srcLayerIdx] = child;
                }
            }

            foreach (var src in visibleObjects)
            {
                // Geometry is duplicated so the originals stay unchanged. Objects without geometry
                // are skipped and produce no copy.
                var geo = src.Geometry?.Duplicate();
                if (geo == null) continue;

                var attrs = src.Attributes.Duplicate();
                // When no child layer could be made for the source layer, the copy lands directly
                // on WORK_LAYER.
                attrs.LayerIndex = layerMap.TryGetValue(attrs.LayerIndex, out int mapped) ? mapped : destLayerIdx;

                // Doc.Objects.Add returns Guid.Empty when it fails, so only copies that were
                // really added are collected.
                var newGuid = Doc.Objects.Add(geo, attrs);
                if (newGuid != System.Guid.Empty)
                    copiedGuids.Add(newGuid);
            }

            // If nothing was copied, the WORK_LAYER found or created above is purged and no block
            // is defined. The group index and the visibility of the originals stay as they were.
            if (copiedGuids.Count == 0)
            {
                ELVOVEX.Libs.RhUtils.Error("DefineSimBlockAllVisible() コピーに失敗しました");
                Doc.Layers.Purge(destLayerIdx, true);
                return;
            }

            // The current layer is switched to the SIM block layer only around AddObjectsToBlock
            // and then restored, so the user's current layer ends up unchanged. If the layer could
            // not be created, the current layer is simply kept.
            var simBlockLayerIdx = CreateOrGetChildLayer(Doc, parentIdx, SimBlockLayerName, System.Drawing.Color.LightBlue);
            var prevLayerIdx = Doc.Layers.CurrentLayerIndex;
            if (simBlockLayerIdx >= 0) Doc.Layers.SetCurrentLayerIndex(simBlockLayerIdx, true);
            var copiedRefs = copiedGuids
                .Select(id => new Rhino.DocObjects.ObjRef(Doc, id))
                .ToArray();
            ELVOVEX.Forms.ElvovexUtilsBlock.AddObjectsToBlock(Doc, blockData.BlockName, copiedRefs);
            Doc.Layers.SetCurrentLayerIndex(prevLayerIdx, true);

            // コピー・ブロック追加後 元オブジェクトを非表示
            var sourceIds = visibleObjects.Select(o => o.Id).ToArray();
#pragma warning disable CA1416 // このプラットフォームではサポートされていません
            // The group is made before the objects are hidden. Its index is the only link that
            // RestoreSimAutoSelectObjects and SimAutoSelectObjects use to find the hidden
            // originals later.
            _simAutoSelectGroupIdx = Doc.Groups.Add(sourceIds);  // 無名グループを作る
#pragma warning restore CA1416 // このプラットフォームではサポートされていません
            // The originals are hidden only after the copies are in the block and grouped, so an
            // early return above never leaves objects hidden.
            ELVOVEX.Libs.RhUtils.VisibleObjects(new System.Collections.Generic.List<Rhino.DocObjects.RhinoObject>(visibleObjects), false);

            // Redraw once at the end so the hidden originals and the new block appear together.
            Doc.Views.Redraw();
        }

        /// <summary>
        /// 親レイヤーの直下に名前付き子レイヤーを返す（既存の場合はその index を返す）
        /// </summary>
        private static int CreateOrGetChildLayer(Rhino.RhinoDoc doc, int parentIdx,
            string childName, System.Drawing.Color color)
        {
            // フルパスで検索（"ELVOVEX_SIM::WORK_LAYER"）
            string fullPath = parentIdx >= 0 ? doc.Layers[parentIdx].FullPath + "::" + childName : childName;
            // The lookup uses the full path so that a same-named layer under another parent is not
            // reused. For example, parent "ELVOVEX_SIM::WORK_LAYER" and child "Layer 01" give
            // "ELVOVEX_SIM::WORK_LAYER::Layer 01". UnsetIntIndex is the not-found value, which
            // fails the >= 0 test.
            var idx = doc.Layers.FindByFullPath(fullPath, Rhino.RhinoMath.UnsetIntIndex);
            if (idx >= 0) return idx;

            // The new layer gets a name and colour but no full path; the parent is attached
            // through ParentLayerId.
            var layer = new Rhino.DocObjects.Layer { Name = childName, Color = color };
            if (parentIdx >= 0) layer.ParentLayerId = doc.Layers[parentIdx].Id;
            // Returns the index of the new layer. A negative result means the add failed, which
            // every caller in this class checks.
            return doc.Layers.Add(layer);
        }

        // _simAutoSelectGroupIdx = 無名グループのインデックス、復元時に使用


        /// <summary>
        /// シミュレーション用自動ブロック定義に使ったグループを解放し、表示状態を復元する
        /// </summary>
        private void RestoreSimAutoSelectObjects()
        {
            // A negative index means no auto-selected originals are hidden, so there is nothing to
            // restore.
            if (_simAutoSelectGroupIdx < 0) return;

            // グループのメンバーIDを取得してから visible 復元
            var members = Doc.Groups.GroupMembers(_simAutoSelectGroupIdx);
            // Members are read before the group is deleted, because afterwards the group can no
            // longer list them.
            if (members != null && members.Length > 0)
                ELVOVEX.Libs.RhUtils.VisibleObjects(new System.Collections.Generic.List<Rhino.DocObjects.RhinoObject>(members), true);

            Doc.Groups.Delete(_simAutoSelectGroupIdx);
            // -1 is the "no group" marker that SimAutoSelectObjects and UndefSimBlock test for.
            _simAutoSelectGroupIdx = -1;
        }

        /// <summary>
        /// シミュレーション用自動ブロック定義で非表示にした元図形（ワーク）を返す（なければ空）
        /// </summary>
        internal System.Collections.Generic.List<Rhino.DocObjects.RhinoObject> SimAutoSelectObjects()
            => new System.Collections.Generic.List<Rhino.DocObjects.RhinoObject>(
                _simAutoSelectGroupIdx < 0 ? new Rhino.DocObjects.RhinoObject[0] : Doc.Groups.GroupMembers(_simAutoSelectGroupIdx));

        /// <summary>
        /// 指定名のＳＩＭブロックから図形選択によってブロック定義する（既存のブロック定義がある場合はそれに追加する）
        /// </summary>
        private void DefineSimBlock(object sender, EventArgs? e)
        {
            // Every step below needs a machine, so without one the method only reports an error.
            if (this.MachineSim == null)
            {
                ELVOVEX.Libs.RhUtils.Error("SetSimulationEnable()　シミュレートする機械が設定されていません");
                return;
            }

            // 機械モデルおよびシミュレーション表示はオフにする
            SetSimulationEnable(false, false);

            // Resolves the clicked button to its block data; a button with no known block throws
            // before any selection starts.
            var blockData = this.BlockNameGuid_From_Button(sender);
            ELVOVEX.Libs.RhUtils.DebugStr("機械SIMブロックを定義します。（既存のブロックがある場合は追加します)" + blockData.BlockName);
            // 対象図形を選択して設定(機械あり表示時は非表示にできないので、一旦消す）
            Rhino.RhinoApp.RunScript(IxneRa.CmdMachineSim.Instance.EnglishName + " SelectObjects " + blockData.BlockName, true);
            // A null EventArgs marks a call from code rather than from a click, and in that case
            // the document refresh is left to the caller.
            if (e != null) UpdateDocument(false);
        }
        /// <summary>
        /// 指定した機械部位名のＳＩＭブロック定義データをクリアし、すべてのインスタンスを削除する。
        /// </summary>
        private void UndefSimBlock(object sender, EventArgs? e)
        {
            // Every step below needs a machine, so without one the method only reports an error.
            if (this.MachineSim == null)
            {
                ELVOVEX.Libs.RhUtils.Error("SetSimulationEnable() MachineSimが存在しません");
                return;
            }

            // 機械モデルおよびシミュレーション表示はオフにする
            SetSimulationEnable(false, false);
            var blockData = this.BlockNameGuid_From_Button(sender);

            // ワーク解除の場合　: ブロックを削除し、無名グループにした元図形を再表示する
            if (_simAutoSelectGroupIdx >= 0 && (sender == this.BtnWork || sender == this.BtnUndefWork))
            {
                ELVOVEX.Forms.ElvovexUtilsBlock.DeleteBlockAndAllInstances(Doc, blockData.BlockName);
                blockData.BlockGuid = System.Guid.Empty;
                RestoreSimAutoSelectObjects();
            }
            else
            {
                ELVOVEX.Forms.ElvovexUtilsBlock.UnpackBlockGeometry(Doc, blockData.BlockName);
            }

            // As in DefineSimBlock, only a call with EventArgs refreshes the document here.
            if (e != null) UpdateDocument(false);
        }

        /// <summary>
        /// 機械インスタンスの配置
        /// </summary>
        /// <param name="bShow"></param>
        private void ShowMachine(bool bShow)
        {
            // とりあえずAX0が存在するかどうかで決める
            var axName = ELVOVEX.Libs.BlockNameManager.SimBlockName_Header + "AX0";
            // If the AX0 SIM block is not defined, nothing is deleted or placed and the machine
            // display stays as it is.
            if (!ElvovexUtilsBlock.IsBlockDefExists(Doc, axName))
            {
                ELVOVEX.Libs.RhUtils.DebugStr("ShowMachine: ブロック未定義:" + axName);
                return; // ブロック未定義
            }

            SetSimulationEnable(false, false);
            // Existing instances are deleted first, so showing again never duplicates them. With
            // bShow false, hiding means only this delete and the redraw.
            DeleteMachineInstance(Doc);
            // ELVOVEX_SIM表示
            ELVOVEX.Libs.RhUtils.LayerVisible(Doc, "ELVOVEX_SIM", true);
            // 機械モデル表示（現在位置) 登録されているすべてのブロック名で配した机械インスタンスを配置する
            if (bShow)
            {
                // Registering first lets blocks defined just before this call be picked up by
                // GetAllExistBlocks.
                PlugIn.UpdateBlockManager();   // 直前に定義されたブロックも配置前に登録する
                var all = BlockManager.GetAllExistBlocks();
                for (int i = 0; i < all.Count; i++)
                {
                    var data = all[i];
                    // 配置
                    var id = ElvovexUtilsBlock.InsertInstance(Doc, data.BlockName, null);
                    // ブロック配置名設定
                    data.BlockGuid = id;
                }
                // Registering a second time stores the newly placed instances.
                PlugIn.UpdateBlockManager();   // data は構造体のコピーのため、配置したインスタンスはここで登録する
            }
            Doc.Views.Redraw();
        }
        /// <summary>
        /// 機械用ブロックの削除
        /// </summary>
        /// <param name="doc"></param>
        public void DeleteMachineInstance(Rhino.RhinoDoc doc)
        {
            // Without a machine no instances are deleted, and only a debug message is written.
            if (this.MachineSim == null)
            {
                ELVOVEX.Libs.RhUtils.DebugStr("DeleteMachineInstance: MachineSim==nullです");
                return;
            }

            // 登録されているすべてのブロック名のインスタンスを削除する
            var all = BlockManager.GetAllInstances();
            for (int i = 0; i < all.Count; i++)
            {
                var blk = all[i];
                // すべてのインスタンスを削除
                ELVOVEX.Forms.ElvovexUtilsBlock.DeleteAllInstances(doc, blk.BlockName);
                // ブロック配置名クリア
                blk.BlockGuid = System.Guid.Empty;
            }

        }
        // 表示する
        private void BtnShowMachine_Click(object sender, EventArgs e)
        {
            // Deletes and then re-inserts instances of every existing block.
            ShowMachine(true);
        }

        // 隠す
        private void BtnHideMachine_Click(object sender, EventArgs e)
        {
            // Only deletes the instances; nothing is placed again.
            ShowMachine(false);
        }

        /// <summary>
        /// A null document is ignored and the key is kept. Otherwise the ELVOVEX_SIM layer tree is
        /// deleted along with its blocks, and the imported key is then cleared.
        /// </summary>
        private void ClearImportedMachineModel(Rhino.RhinoDoc? doc)
        {
            if (doc == null)
            {
                return;
            }
            ELVOVEX.Libs.RhUtils.DeleteLayerTreeWithBlocksRepeating(
                doc, "ELVOVEX_SIM", "ElvovexSim", TrackBarDurationTicksPerSec);
            _importedMachineKey = "";
        }

        private void BtnClearMachineInstance_Click(object sender, EventArgs e)
        {
            // Without an active link there is nothing to unlink, so the click does nothing.
            if (!HasSimLinkState)
            {
                ELVOVEX.Libs.RhUtils.DebugStr("BtnClearMachineInstance_Click() 結合なし(何もしない)");
                return;
            }
            // While simulation is enabled, the user must confirm. Simulation is then disabled
            // through the Enable button handler, and DoEvents lets pending UI messages run before
            // unlinking. Answering no cancels the whole operation.
            if (PlugIn.MachineSimEnable)
            {
                if (!ElvovexRhinoWinForms.ConfirmYes("無効化してから結合解除します。よろしいですか？", "確認")) return;
                BtnEnable_Click(this.BtnEnable, null);
                System.Windows.Forms.Application.DoEvents();
            }
            // After unlinking, the editor is emptied and the empty text is pushed to the plugin
            // through UpdateGCodeText(true), which re-parses it and resets the play state.
            this.UnlinkMachine();
            SetGCodeTextCore("");
            UpdateGCodeText(true);
            UpdateDocument(false);
        }


        // --- Scintilla設定 ---
        private void SetupScintilla()
        {
            // STYLE_DEFAULT (32) に直接 Font/Size/BackColor/ForeColor を設定してから全スタイルへ反映する
            TxtGCode.EolMode  = ScintillaNet.Abstractions.Enumerations.Eol.Lf;
            TxtGCode.WrapMode = ScintillaNet.Abstractions.Enumerations.WrapMode.None;
            // Style 32 is Scintilla's default style. StyleClearAll copies it into every style, so
            // the font and colours have to be set before that call, and ApplyGCodeSyntaxStyleDefs
            // has to come after it or its colours would be wiped.
            TxtGCode.Styles[32].Font      = "Consolas";
            TxtGCode.Styles[32].Size      = TrackBarDurationTicksPerSec;
            TxtGCode.Styles[32].BackColor = System.Drawing.SystemColors.Window;
            TxtGCode.Styles[32].ForeColor = System.Drawing.Color.Black;
            TxtGCode.StyleClearAll(); // 全スタイルをデフォルトにリセット

            // 配色・スタイル定義を適用
            ApplyGCodeSyntaxStyleDefs();

            // 文字列の変更に合わせて再適用
            TxtGCode.TextChanged += (_, __) => RefreshGCodeStyles();
            // フォーカス離脱時に再適用
            TxtGCode.Leave += (_, __) => ApplyGCodeStylesAll();

            // indicator 8 : 現在実行行（黄色）
            TxtGCode.Indicators[ExecIndicatorBg].Style      = ScintillaNet.Abstractions.Enumerations.IndicatorStyle.FullBox;
            // Alpha 140 on a full box gives a semi-transparent fill. Drawing it under the text
            // keeps the characters of the executing line readable.
            TxtGCode.Indicators[ExecIndicatorBg].ForeColor  = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0x64);
            TxtGCode.Indicators[ExecIndicatorBg].Alpha      = 140;
            TxtGCode.Indicators[ExecIndicatorBg].Under      = true;   // テキストの背面に描画（文字が見えるように）

            // indicator 9 : カーソル行（青下線）
            TxtGCode.Indicators[ExecIndicatorLine].Style    = ScintillaNet.Abstractions.Enumerations.IndicatorStyle.CompositionThick;
            // The cursor-line marker is a thick underline at full opacity and covers the same
            // range as the background fill.
            TxtGCode.Indicators[ExecIndicatorLine].ForeColor = System.Drawing.Color.Blue;
            TxtGCode.Indicators[ExecIndicatorLine].Alpha    = 255;

            // 行番号マージン
            TxtGCode.Margins[0].Width = 44;
        }

        /// <summary>
        /// シンタックスハイライトを再適用する（文字列が変わった時に呼ぶ）
        /// - ハンドル未作成時は ApplyGCodeStylesAll() を直接呼ぶ
        /// </summary>
        private void RefreshGCodeStyles()
        {
            // The flag merges a burst of TextChanged events into one full restyle. For example,
            // ten edits before the queued action runs cause a single rescan.
            if (_gcodeStyleRefreshQueued) return;
            // If the editor has no window handle yet, the restyle runs immediately instead of
            // being posted through BeginInvoke.
            if (!TxtGCode.IsHandleCreated)
            {
                ApplyGCodeStylesAll();
                return;
            }

            _gcodeStyleRefreshQueued = true;
            base.BeginInvoke(new System.Action(() =>
            {
                // The flag is cleared before restyling, so a text change during the pass can queue
                // another refresh.
                _gcodeStyleRefreshQueued = false;
                ApplyGCodeStylesAll();
            }));
        }

        private void ApplyGCodeStylesAll()
        {
            try
            {
                // The whole text is rescanned from position 0 so that comment context is never
                // lost. Empty text needs no styling.
                int totalLen = TxtGCode.TextLength;
                if (totalLen == 0) return;
                ApplyGCodeStyles(0, TxtGCode.GetTextRange(0, totalLen));
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                // A range error from the text calls is only logged, and that styling pass is
                // skipped.
                ELVOVEX.Libs.RhUtils.DebugStr("[SIMPanel] RefreshGCodeStyles skipped: " + ex.Message);
            }
        }

        // --- シンタックスハイライト ---
        /// <summary>
        /// 与えたテキストの startPos から走査して SetStyling する（文脈を失わないよう全体再スキャン）
        /// </summary>
        private void ApplyGCodeStyles(int startPos, string text)
        {
            // StartStyling fixes the start position, and each SetStyling call then moves forward
            // by its length. Every character of text therefore has to be covered exactly once,
            // with lengths adding up to text.Length.
            TxtGCode.StartStyling(startPos);

            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];

                // 空白・タブ・CR・LF はそのまま
                if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
                {
                    // Whitespace and line breaks always take the default style. This is also how
                    // the CR and LF that end a comment get styled.
                    TxtGCode.SetStyling(1, GCodeStyleDefault);  // Default
                    i++;
                    continue;
                }

                // セミコロン行末コメント
                if (c == ';')
                {
                    // A semicolon comment runs up to, but not including, CR or LF. For example,
                    // "G01 ;feed\n" styles ";feed" (5 characters) as a comment.
                    int s = i;
                    while (i < text.Length && text[i] != '\n' && text[i] != '\r') i++;
                    TxtGCode.SetStyling(i - s, GCodeStyleComment);  // Comment
                    continue;
                }

                // 丸括弧コメント
                if (c == '(')
                {
                    // A parenthesis comment stops after a closing ")" or just before an LF. An
                    // unclosed "(abc\n" styles "(abc" (4 characters) as a comment. A CR does not
                    // stop it, so "(abc\r\n" includes the CR.
                    int start = i++;
                    while (i < text.Length && text[i] != ')' && text[i] != '\n') i++;
                    if (i < text.Length && text[i] == ')') i++;
                    TxtGCode.SetStyling(i - start, GCodeStyleComment);  // Comment
                    continue;
                }

                // %ヘッダー行
                if (c == '%')
                {
                    // Only the "%" character itself is styled; what follows it is scanned
                    // normally.
                    TxtGCode.SetStyling(1, GCodeStyleComment);  // Comment
                    i++;
                    continue;
                }

                // The letter check is case-insensitive, so "x10" is styled the same way as "X10".
                char upper = char.ToUpper(c);

                // N行番号
                if (upper == 'N')
                {
                    // N followed by digits becomes one token: "N120" gives 4 characters and a bare
                    // "N" gives 1.
                    int s = i++;
                    while (i < text.Length && char.IsDigit(text[i])) i++;
                    TxtGCode.SetStyling(i - s, GCodeStyleLineNum);  // LineNo
                    continue;
                }

                // G / M / T
                if (upper == 'G' || upper == 'M' || upper == 'T')
                {
                    // Command words take digits and dots, so "G01.1" styles 5 characters and "M3"
                    // styles 2. A sign is not part of a command word.
                    int s = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    TxtGCode.SetStyling(i - s, GCodeStyleCommand);  // GM
                    continue;
                }

                // X / Y / Z / A / B / C / U / V / W / I / J / K / R（軸・移動距離）
                if (upper == 'X' || upper == 'Y' || upper == 'Z' || upper == 'A' || upper == 'B' || upper == 'C' ||
                    upper == 'U' || upper == 'V' || upper == 'W' || upper == 'I' || upper == 'J' || upper == 'K' ||
                    upper == 'R')
                {
                    // Axis and arc words may take one leading sign: "X-12.5" styles 6 characters.
                    // The letter alone, as in "X" followed by a space, styles 1 character.
                    int s = i++;
                    if (i < text.Length && (text[i] == '-' || text[i] == '+')) i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    TxtGCode.SetStyling(i - s, GCodeStyleAxis);  // XYZ
                    continue;
                }

                // F / S / H / D / P / Q / L / E（パラメータ番号）
                if (upper == 'F' || upper == 'S' || upper == 'H' || upper == 'D' ||
                    upper == 'P' || upper == 'Q' || upper == 'L' || upper == 'E')
                {
                    // Parameter words follow the same rules as axis words: "F1500" styles 5
                    // characters and "Q-2" styles 3. Only the style number differs.
                    int s = i++;
                    if (i < text.Length && (text[i] == '-' || text[i] == '+')) i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    TxtGCode.SetStyling(i - s, GCodeStyleParam);  // Param
                    continue;
                }

                // その他
                TxtGCode.SetStyling(1, GCodeStyleDefault);  // Default
                // Any other character, such as "#" or "=", is styled one at a time with the
                // default style.
                i++;
            }
        }

        /// <summary>
        /// GCodeボックスが読み取り専用の場合も一時的に解除して テキストに値をセットする。
        /// </summary>
        /// <param name="text"></param>
        private void SetGCodeTextCore(string text)
        {
            // The read-only state is lifted only while Text is assigned. It is put back only if it
            // was set before, so a writable box stays writable.
            var readOnly = TxtGCode.ReadOnly;
            if (readOnly) TxtGCode.ReadOnly = false;
            TxtGCode.Text = text;
            if (readOnly) TxtGCode.ReadOnly = true;
        }

        // --- 現在ハイライト管理 ---

        /// <summary>
        /// カーソル行下線（indicator 9）と実行行黄色（indicator 8）を両方クリアする
        /// </summary>
        private void ResetUnderline()
        {
            // Both indicators are cleared only over the recorded range, and only when that range
            // is non-empty. The bookkeeping is then reset, so the next HighlightCurrentExecGCode
            // call repaints even for the same line.
            if (_PrevLength > 0)
            {
                TxtGCode.IndicatorCurrent = ExecIndicatorBg;
                TxtGCode.IndicatorClearRange(_PrevStart, _PrevLength);
                TxtGCode.IndicatorCurrent = ExecIndicatorLine;
                TxtGCode.IndicatorClearRange(_PrevStart, _PrevLength);
            }
            _PrevUnderline = -1;
            _PrevStart     = 0;
            _PrevLength    = 0;
        }

        /// <summary>
        /// 実行中のGコード行を黄色 indicator（8）と下線 indicator（9）でハイライトしてスクロールする
        /// 前の行のハイライトはクリアする
        /// </summary>
        /// <param name="newLine">ハイライト対象の行番号（0始まり）</param>
        private void HighlightCurrentExecGCode(int newLine)
        {
            // Asking for the line that is already highlighted is a no-op, which keeps repeated
            // calls during playback cheap. A negative line leaves the current highlight in place.
            if (_PrevUnderline == newLine) return;
            if (newLine < 0) return;

            // 前の実行行のハイライトをクリア
            if (_PrevUnderline >= 0 && _PrevLength > 0)
            {
                TxtGCode.IndicatorCurrent = ExecIndicatorBg;
                TxtGCode.IndicatorClearRange(_PrevStart, _PrevLength);
                TxtGCode.IndicatorCurrent = ExecIndicatorLine;
                TxtGCode.IndicatorClearRange(_PrevStart, _PrevLength);
            }

            LblLineNo.Text = $"N{newLine + 1}";

            if (newLine < TxtGCode.Lines.Count)
            {
                _PrevUnderline = newLine;
                // The start and length are stored so that the next call, or ResetUnderline, can
                // clear exactly this range.
                _PrevStart     = TxtGCode.Lines[newLine].Position;
                _PrevLength    = TxtGCode.Lines[newLine].Length;

                // 黄色ハイライト（indicator 8）
                TxtGCode.IndicatorCurrent = ExecIndicatorBg;
                TxtGCode.IndicatorFillRange(_PrevStart, _PrevLength);

                // 下線（indicator 9）
                TxtGCode.IndicatorCurrent = ExecIndicatorLine;
                TxtGCode.IndicatorFillRange(_PrevStart, _PrevLength);

                // Moves the caret to the start of the line and scrolls it into view.
                TxtGCode.GotoPosition(_PrevStart);
                TxtGCode.ScrollCaret();
            }
        }

        /// <summary>
        /// GCodeTextBoxの内容からSimBlocksを作成し、更新したらtrueを返す。エラーの場合はfalseを返す
        /// </summary>
        /// <returns></returns>
        private bool UpdateGCodeText(bool IsEditInPanel)
        {
            // Gコードファイル Load は プラグインのGCodeTextを変更し、表示に反映される
            if (IsEditInPanel)
            {
                // パネル内のテキストをプラグイン側のデータに同期する場合
                PlugIn.GCodeText = TxtGCode.Text.Replace("\n", Environment.NewLine);
            }
            else
            {
                // プラグイン側のデータをパネル内のテキストに表示する
                SetGCodeTextCore(PlugIn.GCodeText.Replace(Environment.NewLine, "\n"));
            }
            // Any change of text stops playback before the text is re-parsed.
            UpdatePlayState(PlayState.Stop, false);

            // Gコードの解析用文字列リストを作る
            GLines = new System.Collections.Generic.List<string>(
                PlugIn.GCodeText.Replace("\r\n", "\n").Replace("\r", "\n").Split(new[] { "\n" }, StringSplitOptions.None));

            // GLines is built from the plugin text with CRLF and CR turned into LF, so "A\r\nB\rC"
            // gives three entries and a trailing newline adds an empty last entry. Its indexes
            // match the editor's LF lines, which is what the error line and the execution
            // highlight rely on.
            try
            {
                // 行ステップ解析
                if (Machine == null)
                {
                    // 機械が定義されていないなら、解析不要。
                    AxisPosLabel(null);
                    TotalDurationSec = 0;
                    UpdatePlayState(PlayState.Stop, false);
                    return false;
                }

                // A fresh parser is created and the modal state is reset for every parse, so
                // nothing carries over from earlier text.
                GCodeSim = new ELVOVEX.Libs.SimGCode(null);
                _preModalBlock = null;
                // Task definitions are rebuilt on every parse. ATC is added only when ATCPos is
                // set and APC only when APCCode is set, while M03 and M05 are always added.
                Machine.TaskDefs.Clear();
                if (!string.IsNullOrEmpty(Machine.ATCPos))
                    Machine.TaskDefs.Add(new TaskDef_M06_ArmStyleATC());
                if (!string.IsNullOrEmpty(Machine.APCCode))
                    Machine.TaskDefs.Add(new TaskDef_M300_APC_STEP());
                Machine.TaskDefs.Add(new TaskDef_M03_Default());  // M03 = SPINDLE_FWD
                Machine.TaskDefs.Add(new TaskDef_M05_Default());  // M05 = SPINDLE_STOP
                // If a limit array cannot be created, it is set to null and parsing goes on
                // without that limit.
                try { _simLimitPlus  = Machine.CreateArray_LimitPlus();  } catch { _simLimitPlus  = null; }
                try { _simLimitMinus = Machine.CreateArray_LimitMinus(); } catch { _simLimitMinus = null; }
                try
                {
                    GCodeSim.CreateSimBlocks(GLines, Machine, true);
                }
                catch (ELVOVEX.Libs.ESimParseError ex)
                {
                    // 解析エラー ⇒ エラー表示し、エラー行までをシミュレーションする
                    var errLine = ex.GLineIndex + 1;
                    ElvovexRhinoWinForms.MessageOK(
                        $"{errLine}行目でGコード解析エラーが発生したのでシミュレーションは{errLine}行目で終了します。\n{ex.Message}",
                        "Gコード解析エラー");
                }
                // Old limit marks are cleared before the newly parsed blocks are checked. This
                // check also runs after a partial parse.
                ClearLimitErrorHighlight();
                NotifyLimitOverFromAnalysis(GCodeSim);

                Rhino.RhinoApp.WriteLine($"GLines.Count={GLines.Count} / SimBlocks.Count={GCodeSim.SimBlocks?.Count ?? 0}");
                // With no blocks the panel is reset exactly as in the no-machine case, and false
                // is returned.
                if (GCodeSim.SimBlocks == null || GCodeSim.SimBlocks.Count == 0)
                {
                    AxisPosLabel(null);
                    TotalDurationSec = 0;
                    UpdatePlayState(PlayState.Stop, false);
                    return false;
                }
                Rhino.RhinoApp.WriteLine("LastBlock=" + GCodeSim.SimBlocks.Last().ToString());

                // 先頭ブロックの開始位置をパネルに反映する
                UpdateCurrentPosition_ForPanel(GCodeSim.SimBlocks[0].FromPos.Pos);

                // 総稼働時間
                TotalDurationSec = GCodeSim.GetTotalDurationSec();

                // The start position of the first block is shown and the total duration is set
                // before returning true.
                UpdatePlayState(PlayState.Stop, false);
                return true;
            }
            catch (Exception ex)
            {
                // Any other exception is shown with its full text, and false is returned.
                ELVOVEX.Forms.ElvovexRhinoWinForms.MessageOK("GCodeSim.CreateSimLinesで例外 :" + ex.ToString(), "エラー確認");
                return false;
            }
        }

        /// <summary>
        /// ファイル読み込みを行い PlugIn.GCodeText を読み込んだテキストで置き換える
        /// 更新があれば PlugIn.GCodeSimUpdated にtrueをセットする
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool LoadGCode_ToPlugin(string fileName)
        {
            try
            {
                // The file's text replaces GCodeText rather than being appended, and
                // GCodeSimUpdated flags the change. Any read error is shown, false is returned,
                // and the plugin text is left as it was.
                string text = System.IO.File.ReadAllText(fileName);
                IxneRa.IxneRaPlugin.Instance.GCodeText = text;  // テキストを置き換える（追加しない）
                IxneRa.IxneRaPlugin.Instance.GCodeSimUpdated = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error LoadFile:" + fileName + " : " + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// ファイル読み込みを行い パネル内テキストとして表示する
        /// 更新したらtrueを返す。エラーの場合はfalseを返す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool LoadFile(string fileName)
        {
            // Playback is disabled while loading. The file name is shown even if loading then
            // fails.
            UpdatePlayState(PlayState.Disable, false);
            TxtGCodeFileName.Text = fileName;  // GUI用

            // ファイルからプラグインにデータ読み込み
            if (LoadGCode_ToPlugin(fileName))
            {
                // 表示と解析用文字列リストを作る
                UpdateGCodeText(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// ファイルを選択して読み込み、プラグインのGコードテキストを書き換えて
        /// 再生できるようにする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnLoad_Click(object sender, EventArgs e)
        {
            UpdatePlayState(PlayState.Disable, false);

            // ファイル選択ダイアログ
            Rhino.UI.OpenFileDialog ofd = new Rhino.UI.OpenFileDialog();

            ofd.Title = "ファイルを選択してください";
            ofd.Filter = ofd.Filter = "テキストファイル (*.txt)|*.txt|GCodeファイル (*.gcd;*.g)|*.gcd;*.g|すべてのファイル (*.*)|*.*";
            ofd.InitialDirectory = ELVOVEX.Libs.ElvovexUtilsFile.GetGCodeDir();
            // Cancelling the dialog loads nothing and leaves playback disabled.
            if (ofd.ShowOpenDialog())
            {
                string fileName = ofd.FileName;
                LoadFile(fileName);
            }
        }
        private void BtnReload_Click(object sender, EventArgs e)
        {
            // 表示中のファイル名を再読み込みする
            var path = TxtGCodeFileName.Text.Trim();
            // With no file name shown, reload acts like Load; a missing file only shows a message.
            if (string.IsNullOrEmpty(path))
            {
                // 未ロード時はファイル選択ダイアログを出す
                BtnLoad_Click(sender, e);
                return;
            }
            if (!System.IO.File.Exists(path))
            {
                System.Windows.Forms.MessageBox.Show("ファイルが存在しません:\n" + path);
                return;
            }
            LoadFile(path);
        }
        /// <summary>
        /// Gコード表示内容を指定したファイルに保存する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // The editor text, with its LF line breaks, is written as it is rather than the plugin
            // text. The name box is updated before writing, even if the write then fails.
            UpdatePlayState(PlayState.Disable, false);

            Rhino.UI.SaveFileDialog sfd = new Rhino.UI.SaveFileDialog();

            sfd.Title = "ファイルを選択してください";
            sfd.Filter = sfd.Filter = "テキストファイル (*.txt)|*.txt|GCodeファイル (*.gcd;*.g)|*.gcd;*.g|すべてのファイル (*.*)|*.*";
            sfd.InitialDirectory = ELVOVEX.Libs.ElvovexUtilsFile.GetGCodeDir();
            if (sfd.ShowSaveDialog())
            {
                string fileName = sfd.FileName;
                TxtGCodeFileName.Text = fileName;
                try
                {
                    System.IO.File.WriteAllText(fileName, TxtGCode.Text);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("BtnSave_Click エラー: " + ex.Message);
                }
            }
        }


        //------------------------------------
        // 制御結合から流用しているメソッド
        // --- 機械位置表示 ---
        private Label[] EnsurePosLabels()
        {
            // The nine labels are cached once, in X, Y, Z, A, B, C, U, V, W order, so an axis
            // index is also a label index.
            if (PosLabels == null)
            {
                PosLabels = new Label[] { LblXPos, LblYPos, LblZPos, LblAPos, LblBPos, LblCPos, LblUPos, LblVPos, LblWPos };
            }
            return PosLabels;
        }

        private void SetAxisPosLabel(int index, double value)
        {
            // The value is rounded to three decimals and a space is put after the minus sign:
            // -12.3456 becomes "-12.346" and is shown as "- 12.346".
            var text = Math.Round(value, 3).ToString("F3");
            var formatted = value < 0 ? "- " + text.Substring(1) : text;
            EnsurePosLabels()[index].Text = formatted;
        }

        private void AxisPosLabel(ELVOVEX.Libs.GCodeBlockSim? sim)
        {
            EnsurePosLabels();
            if (sim != null)
            {
                // Shows the block's start position for all nine axes.
                for (int i = 0; i < 9; i++)
                {
                    SetAxisPosLabel(i, sim.FromPos.Pos[i]);
                }
            }
            else
            {
                // With no block every axis shows "---", and the work-coordinate and tool-length
                // labels are hidden.
                for (int i = 0; i < 9; i++) PosLabels[i].Text = "---";
                LblWkSys.Visible = false;
                LblToolLength.Visible = false;
            }
        }

        /// <summary>
        /// 軸の限界違反を表示する。fromExecution=true は実行行（Gコードの背景色も付ける）
        /// </summary>
        private void MarkAxisLimitError(int axis, bool fromExecution)
        {
            EnsurePosLabels();
            // Out-of-range axes are ignored. HashSet.Add returns false for an axis that is already
            // latched, so each label is coloured only once until the latch is cleared.
            if (axis < 0 || axis >= PosLabels.Length) return;

            if (_limitErrorAxesLatched.Add(axis))
                PosLabels[axis].BackColor = LimitErrorBgColor;

            // Only the first execution-time error turns on the G-code background colour. Errors
            // found during analysis leave it off.
            if (fromExecution && !_limitErrorHighlighted)
            {
                _limitErrorHighlighted = true;
                ApplyGCodeBackColor();
            }
        }
    }
}
