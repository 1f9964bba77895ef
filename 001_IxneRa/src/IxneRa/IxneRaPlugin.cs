/*
 * Ties a Rhino plug-in to its documents. It keeps CAM output, G-code text and a machine-simulation
 * flag in memory and round-trips them through the .3dm file as tagged string blocks. The
 * constructor sets the singleton, builds licensing and subscribes to document, save and command
 * events. OnLoad starts logging, loads config and CAM properties, registers the CAM and SIM
 * panels, and arms a one-shot idle handler that imports a simulation package named on the command
 * line. Config and CamOutputData stay null until OnLoad runs InitializeCamData, so handlers that
 * fire earlier reach CamOutputData through null-conditional calls.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using ELVOVEX.Libs;
using System.Text.Json;
using System.Xml.Serialization;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ELVOVEX.Forms;
using static IxneRa.SIMPanel;
using System.Diagnostics.Tracing;
using System.Runtime;
using System.Threading.Tasks;
using System.Windows.Forms;
using Rhino.Render;
using Version = System.Version;
using Rhino.Render.ChangeQueue;
namespace IxneRa
{
	/// <summary>
	/// IxneRa plug-in for Rhino
	/// </summary>
	public class IxneRaPlugin : Rhino.PlugIns.PlugIn
	{
		/// <summary>
		/// Case-insensitive command-line prefix. The import path is the rest of the same argument,
		/// so "/smpautoimport=run.simpackage.json" yields "run.simpackage.json".
		/// </summary>
		internal const string AutoImportSwitchPrefix = "/smpautoimport=";

		// internal variables
		internal UserLicInfo UserLic;             // User information
		internal ServerLic Server;                // Server information
		/// <summary>
		/// ReadDocument sets this to true when it loads a CAM block, and InitializeCamData resets
		/// it to false.
		/// </summary>
		internal bool CAMDataUpdated;
		/// <summary>
		/// Backing field for CamOutputData. ReadDocument replaces the whole object rather than
		/// filling the existing one.
		/// </summary>
		private CamOutput? _camOutputData;
		internal CamPropertyData CamProperty;       // CAMパネルで共通に使うパラメータ

		internal bool ExecutingCreateCamPath = false;
		internal List<Guid>? CamPathResult_Ids_AtFixedPlane = null;
		internal List_PVLine CamPathResult_PV_Continuous = new List_PVLine();
		internal List<(Guid, Rhino.Geometry.Vector3d)>? CamPathResult_DrillHoles = null;
		internal (bool, bool)? PresetSimPackageExportFromCAMPanel = null;
		internal bool? PresetCncSimExportRunAfterFromCAMPanel = null;      // CNCシミュレーター出力後に起動するか（CAMパネルからの一度きりの指定）
		internal double? CamPathResult_ZStartOverride = null;              // 画面で指定された加工開始Z（使ったら null に戻す）
		internal double? CamPathResult_ZEndOverride = null;                // 画面で指定された加工終了Z（同上）
		internal List<(double z, List<Guid> ids)>? CamPathResult_LayeredIds_AtOwnZ = null;  // 荒加工：層ごとの曲線 ID
		internal CncSimStockMesh? StockMesh = null;                        // AlbenoCNCSim 用の素材（mm）
		internal BlockNameManager BlockManager = new BlockNameManager();
		/// <summary>
		/// An empty string means no G-code. In that case ShouldCallWriteDocument and
		/// WriteDocumentCore skip the G-code block.
		/// </summary>
		internal string GCodeText = "";
		/// <summary>
		/// ReadDocument sets this to true on every full read, even when the file has no G-code
		/// block.
		/// </summary>
		internal bool GCodeSimUpdated = false;

		public IxneRaPlugin()
		{
			// Set first so code reached through the static Instance, such as CheckLicense, sees
			// this object.
			Instance = this;

			AppSecretSettings appSettings = AppSecretSettings.AppSecretSettings_LocalServer();
			(UserLic, Server) = LicenseBootstrap.Create(appSettings);


			// These static events can fire before OnLoad creates CamOutputData, which is why the
			// handlers use ?. on it.
			Rhino.RhinoDoc.NewDocument += OnNewDocument;
			Rhino.RhinoDoc.CloseDocument += OnCloseDocument;
			Rhino.RhinoDoc.BeginOpenDocument += OnBeginOpenDocument;
			Rhino.RhinoDoc.EndOpenDocument += OnEndOpenDocument;
			Rhino.RhinoDoc.BeginSaveDocument += OnBeginSaveDocument;
			Rhino.RhinoDoc.EndSaveDocument += OnEndSaveDocument;
			Rhino.Commands.Command.BeginCommand += OnRhinoCommandBegin;
			Rhino.Commands.Command.EndCommand += OnRhinoCommandEnd;
		}



		/// <summary>
		/// The Begin and End command pair brackets the commands in SaveCommandNames. This lets
		/// OnBeginSaveDocument tell saves started by those commands apart from every other save.
		/// Matching uses the English command name and the HashSet's default case-sensitive
		/// comparer.
		/// </summary>
		private void OnRhinoCommandBegin(object? sender, CommandEventArgs e)
		{
			Log.Information("OnRhinoCommandBegin: {Command}", e.CommandEnglishName);
			if (SaveCommandNames.Contains(e.CommandEnglishName))
				_userSaveCommandActive = true;
		}

		private void OnRhinoCommandEnd(object? sender, CommandEventArgs e)
		{
			if (SaveCommandNames.Contains(e.CommandEnglishName))
				_userSaveCommandActive = false;
		}

		public static IxneRaPlugin Instance { get; private set; } = null!;
		/// <summary>
		/// IxneRaプラグインのロード
		/// </summary>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
		{
			// The log opens before any other step logs, and OnRhinoClosing closes and flushes it.
			Log.Init();
			Log.Information("IxneRaPlugin.OnLoad: Environment.CommandLine={CommandLine}",
				Environment.CommandLine);
			// 引数 /smpautoimport="<path>/simpackage.json" 付きで起動された場合のみ、
			// Rhino のアイドル初回に SIMパネルを開いて取り込む
			Rhino.RhinoApp.Idle += OnFirstIdle_AutoImportSimPackage;

			RhUtils.DebugStr("IxneRa Loaded ID=" + this.Id.ToString());

			RhUtils.DebugStr(CmdElvovexVersion.ShortVersion());

			// CAM 用の初期化
			InitializeCamData();

			// panel.
			Rhino.UI.Panels.RegisterPanel(this, typeof(CAMPanel), "CAMPanel", Properties.Resources.TOOL, PanelType.PerDoc); // Image

			//グラフィカルシミュレーション用パネルを配置
			Rhino.UI.Panels.RegisterPanel(this, typeof(SIMPanel), "SIMPanel", Properties.Resources.CNC, PanelType.PerDoc);

			// Plugin 終了時に呼び出し
			Rhino.RhinoApp.Closing += OnRhinoClosing;

			return Rhino.PlugIns.LoadReturnCode.Success;
		}



		/// <summary>
		/// 最初の Idle で、コマンドライン引数 /smpautoimport="&lt;path&gt;" に指定された
		/// .simpackage.json を取り込む（CLI 自動起動検証用）。Idle ハンドラ登録は OnLoad 内で行う。
		/// 引数なしなら何もしない。
		/// </summary>
		private void OnFirstIdle_AutoImportSimPackage(object? sender, EventArgs e)
		{
			// 1回きり：ハンドラを外してから処理（長時間処理で Idle が再入しても再実行しない）
			Rhino.RhinoApp.Idle -= OnFirstIdle_AutoImportSimPackage;

			// Only the first argument with the prefix counts. A bare "/smpautoimport=" gives an
			// empty path and falls into the early return below.
			string? importPath = null;
			foreach (string arg in Environment.GetCommandLineArgs())
			{
				if (arg.StartsWith(AutoImportSwitchPrefix, StringComparison.OrdinalIgnoreCase))
				{
					importPath = arg.Substring(AutoImportSwitchPrefix.Length);
					break;
				}
			}

			if (string.IsNullOrEmpty(importPath)) return;   // 通常起動は何もしない

			Log.Information("OnFirstIdle_AutoImportSimPackage: 自動取込を開始します。Path={Path}", importPath);
			try
			{
				// パネルを作成・表示
				SIMPanelIntf? panel = EnsureGSimPanel();
				// A null result means the panel could not be created or is not a SIMPanelIntf, so
				// the import is abandoned.
				if (panel == null)
				{
					Log.Error("OnFirstIdle_AutoImportSimPackage: シミュレーション用パネルを開けませんでした。");
					return;
				}
				// EnsureGSimPanel opens the panel only when it has not been created yet. This call
				// also shows an existing panel that may be hidden.
				Rhino.UI.Panels.OpenPanel(SIMPanel.PanelId);

				// showSummary: false（モーダル Summary ダイアログはスキップ）
				bool ok = panel.ImportSimPackage(importPath, mergeLayers: false, autoEnable: true);
				Log.Information("OnFirstIdle_AutoImportSimPackage: 完了 ok={Ok}", ok);
			}
			catch (Exception ex)
			{
				// Exceptions stop here so a failed import cannot escape the Idle event.
				Log.Error(ex, "OnFirstIdle_AutoImportSimPackage: 自動取込で例外が発生しました。");
			}
		}


		private void OnNewDocument(object? sender, DocumentEventArgs e)
		{
			Rhino.RhinoApp.WriteLine("OnNewDocument");
			CamOutputData?.Clear();
		}

		private void OnBeginOpenDocument(object? sender, DocumentOpenEventArgs e)
		{
			Rhino.RhinoApp.WriteLine("OnBeginOpenDocument");
			// Merge and reference opens add to the current document, so its CAM data is kept.
			if (e.Merge || e.Reference) return;

			CamOutputData?.Clear();
		}

		private void OnEndOpenDocument(object? sender, DocumentOpenEventArgs e)
		{
			if (e.Merge || e.Reference) return;
			try
			{
				// ReadDocument has already loaded CamOutputData from the file by now, so tool
				// paths are checked against the opened document's objects.
				CamOutputData?.MarkBrokenToolPaths(e.Document);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "OnEndOpenDocument: 壊れたツールパスの判定に失敗しました");
			}
		}


		private void OnCloseDocument(object? sender, DocumentEventArgs e)
		{
			Rhino.RhinoApp.WriteLine("OnCloseDocument");
			CamOutputData?.Clear();
		}

		/// <summary>
		/// Rhino 本体の終了直前。SIM パネルの後始末を行い、最後にログを閉じる。
		/// </summary>
		private void OnRhinoClosing(object? sender, EventArgs e)
		{
			// Nested try blocks make sure the log is always flushed, even when panel cleanup
			// throws. Cleanup errors therefore go to DebugStr and not to the log being closed.
			try
			{
				try
				{
					PanelGSim?.CleanupForShutdown();
				}
				catch (Exception ex)
				{
					RhUtils.DebugStr("OnRhinoClosing failed: " + ex.Message);
				}
			}
			finally
			{
				Log.CloseAndFlush();
			}
		}

		private static readonly HashSet<string> SaveCommandNames = new HashSet<string>
		{
			"Save", "SaveAs", "SaveSmall"
		};

		/// <summary>
		/// True only between BeginCommand and EndCommand of a command in SaveCommandNames.
		/// </summary>
		private bool _userSaveCommandActive = false;

		private void OnBeginSaveDocument(object? sender, DocumentSaveEventArgs e)
		{
			Log.Information("BeginSaveDocument file=\"{File}\" userSave={UserSave}",
				e.FileName, _userSaveCommandActive);
			try
			{
				// The SIM panel prepares for saving only when a user save command is running.
				// Other saves skip it.
				if (!_userSaveCommandActive) return;
				PanelGSim?.PrepareForSave();
			}
			catch (Exception ex)
			{
				Log.Error(ex, "OnBeginSaveDocument failed");
			}
		}

		private void OnEndSaveDocument(object? sender, DocumentSaveEventArgs e)
		{
			Log.Information("EndSaveDocument   file=\"{File}\" userSave={UserSave}",
				e.FileName, _userSaveCommandActive);
		}

		public CAMPanel? MainUIPanel { get; set; }
		public SIMPanelIntf? PanelGSim { get; set; } = null;



		/// <summary>
		/// SIM パネルのハンドルを取得する。パネルが無ければ Panels.OpenPanel で
		/// 作成・表示した上で Panels.GetPanel で SIMPanelIntf を取る。
		/// </summary>
		internal SIMPanelIntf? EnsureGSimPanel()
		{
			// Returns the cached handle without checking whether the panel still exists.
			if (PanelGSim != null) return PanelGSim;
			var id = SIMPanel.PanelId;
			// GetPanel returns null until the panel has been created, so OpenPanel creates it and
			// the lookup is repeated.
			var p = Rhino.UI.Panels.GetPanel(id);
			if (p == null)
			{
				Rhino.UI.Panels.OpenPanel(id);
				p = Rhino.UI.Panels.GetPanel(id);
			}
			// The as-cast leaves PanelGSim null if the panel is not a SIMPanelIntf. The next call
			// then tries again.
			PanelGSim = p as SIMPanelIntf;
			return PanelGSim;
		}
		/// <summary>
		/// Must run after OnLoad, because Instance.Config is dereferenced without a null check.
		/// </summary>
		internal async Task<bool> CheckLicense(bool isShowMessage = true)
		{
			return await LicenseBootstrap.CheckLicenseAsync(
				Instance.UserLic, Instance.Server, Instance.Config.NoServerDebug, isShowMessage);
		}




		/// <summary>
		/// Null until InitializeCamData creates it during OnLoad.
		/// </summary>
		internal ElvovexConfig? Config { get; private set; }


		internal CamOutput? CamOutputData
		{
			get => _camOutputData;
			set => _camOutputData = value;
		}
		/// <summary>
		/// Order matters here. Config must exist before TrimMachinesToLimit reads MaxMachineCount,
		/// and the language is applied before any later UI text. A missing properties file raises
		/// ElvovexException, which is only reported; other exceptions propagate out of OnLoad.
		/// </summary>
		private void InitializeCamData()
		{
			CAMDataUpdated = false;

			// アプリケーションの設定情報は、ElvovexConfig.LoadFromRegistry で読み込む
			Config = new ElvovexConfig();
			// False means the registry holds no settings yet. Defaults are applied and then
			// written back, so the next start loads them.
			if (!Config.LoadFromRegistry())
			{
				// レジストリ未設定（初回起動）→ 初期データを適用して保存
				InitialLicense.ApplyTo(Config);
				Config.SaveToRegistry();
			}
			ElvovexConfig.ApplyLang(Config.EffectiveLang());

			CamProperty = new CamPropertyData();
			try { CamProperty.LoadFromLocalFile(); } // LoadFile
			catch (ElvovexException ex) { Rhino.RhinoApp.WriteLine(ex.Message); } // 無いファイルは標準データで補った通知
			TrimMachinesToLimit(CamProperty);
			CamProperty.Machines.CurrentItemChanged += CurrentMachineChanged;
			CamOutputData = new CamOutput();
		}

		/// <summary>
		/// 最大機械登録数（Config.MaxMachineCount、-1=無制限）を超える登録を警告して末尾から削除する。
		/// </summary>
		internal void TrimMachinesToLimit(CamPropertyData property)
		{
			// Example: a limit of 3 with 5 machines shows the warning once and removes the last
			// two, keeping the first three. A limit of 0 removes every machine.
			if (Config.MaxMachineCount == -1) return;
			var machines = property.Machines.Items;
			if (machines.Count > Config.MaxMachineCount)
			{
				MessageBox.Show("最大機械登録数は" + Config.MaxMachineCount + "台です。超過分を削除します。",
					"機械数制限", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				while (machines.Count > Config.MaxMachineCount) machines.RemoveAt(machines.Count - 1);
			}
		}


		private void CurrentMachineChanged(object? sender, int newIndex)
		{
		}

		//ブロック情報の更新
		internal void UpdateBlockManager()
		{
			// Scans the active document only. Each definition is offered to all seven arrays, and
			// each array keeps only names that begin with its own header.
			var doc = RhinoDoc.ActiveDoc;
			InstanceDefinitionTable blocks = doc.InstanceDefinitions;
			if (blocks == null) return;

			// Rhinoのブロック配置順にスキャンする
			foreach (InstanceDefinition block in blocks)
			{
				if (block == null || string.IsNullOrEmpty(block.Name)) continue;

				string blockName = block.Name;
				var blockNo = block.Index;

				SetBlockInfo(BlockManager.Axis, block, doc);
				SetBlockInfo(BlockManager.Tool, block, doc);
				SetBlockInfo(BlockManager.Base, block, doc);
				SetBlockInfo(BlockManager.Work, block, doc);
				SetBlockInfo(BlockManager.Move, block, doc);
				SetBlockInfo(BlockManager.Atc, block, doc);
				SetBlockInfo(BlockManager.Apc, block, doc);
			}
		}
		/// <summary>
		/// The suffix after the header picks the slot. For a header H and Count 3, "H" maps to 0
		/// and "H2" to 2. "H3", "H-1" and "Hx" are all ignored.
		/// </summary>
		private static void SetBlockInfo(BlockNameGuidArray blockArray, InstanceDefinition block, RhinoDoc doc)
		{
			string name = block.Name;
			if (name.StartsWith(blockArray.BlockHeader))
			{
				string subStr = name.Substring(blockArray.BlockHeader.Length);
				int nameNumber = -1;
				if (subStr == "") nameNumber = 0; // 付番無し
				else
				{
					if (int.TryParse(subStr, out nameNumber))
					{
						if (nameNumber >= blockArray.Count || nameNumber < 0)
						{
							nameNumber = -1; // 付番が大き過ぎる
						}
					}
					else
					{
						nameNumber = -1; // 付番が数値でない
					}

				}
				if (nameNumber != -1) // 該当あり
				{
					// BlockIndex is updated even when the block has no references. In that case
					// BlockGuid keeps its previous value.
					blockArray.Items[nameNumber].BlockIndex = block.Index;

					// ブロックの最初の参照オブジェクトを登録
					var references = block.GetReferences(0);
					if (references.Length != 0)
					{
						InstanceObject inst = references[0];
						if (inst != null)
						{
							var instance = doc.Objects.Find(inst.Id);
							blockArray.Items[nameNumber].BlockGuid = instance.Id;
						}
					}
				}
			}
		}


		/// <summary>
		/// machine simulation enable flag (Rhinoファイルから読み込んで使用)
		/// </summary>
		private bool _machineSimEnable = false;

		/// <summary>
		/// Read from the file. Its being true alone is enough to make ShouldCallWriteDocument
		/// request a write.
		/// </summary>
		internal bool MachineSimEnable
		{
			get => _machineSimEnable;
			set => _machineSimEnable = value;
		}


		// -------- シーンの保存・読込
		protected override bool ShouldCallWriteDocument(FileWriteOptions options) {
			// Rhino calls WriteDocument only when this returns true. It reads CamOutputData
			// directly, so it relies on OnLoad having run.
			bool should = GCodeText != "" || CamOutputData.ToolPaths.Count > 0
				|| CamOutputData.GCodeFiles.Count > 0 || MachineSimEnable;
			Log.Debug("ShouldCallWriteDocument => {Should} (GCodeLen={GCodeLen}, ToolPaths={ToolPaths})",
				should, GCodeText?.Length ?? 0, CamOutputData.ToolPaths.Count);
			return should;
		}

		/// <summary>
		/// PlugIn のデータ部が保存される箇所。プラグイン名
		/// "IxneRaPlugIn" を先頭に、各データを BEGIN_/END_ で囲んで書き込む。
		/// 失敗しても本体の保存は継続する。
		/// </summary>
		protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
		{
			var sw = Stopwatch.StartNew();
			Log.Debug("WriteDocument BEGIN (GCodeLen={GCodeLen}, ToolPaths={ToolPaths})",
				GCodeText?.Length ?? 0, CamOutputData.ToolPaths.Count);
			try
			{
				WriteDocumentCore(doc, archive, options);
				sw.Stop();
				Log.Debug("WriteDocument END ({Ms} ms)", sw.ElapsedMilliseconds);
			}
			catch (Exception ex)
			{
				// The exception is logged and not rethrown, so Rhino goes on saving the rest of
				// the file.
				sw.Stop();
				Log.Error(ex, "WriteDocument FAILED ({Ms} ms) — 付帯データの書き込みに失敗（本体保存は継続）", sw.ElapsedMilliseconds);
			}
		}

		private void WriteDocumentCore(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
		{
			// plugin data
			base.WriteDocument(doc, archive, options);
			// must first readable string
			archive.WriteString("IxneRaPlugIn");
			// ------------------------
			// GCodeText の保存
			if (GCodeText != "")
			{
				// Each block is a BEGIN_ tag, one payload string and an END_ tag. ReadDocument
				// dispatches on these exact tags.
				archive.WriteString("BEGIN_GCodeText");
				archive.WriteString(GCodeText);
				Rhino.RhinoApp.WriteLine("Write Document : SIMPanel.GCodeText=" + BaseUtils.HeadString(GCodeText, 100));
				archive.WriteString("END_GCodeText");
			}
			// 壊れたツールパスの判定
			CamOutputData.MarkBrokenToolPaths(doc);
			// ------------------------
			// camData
			if (CamOutputData.ToolPaths.Count > 0 || CamOutputData.GCodeFiles.Count > 0)
			{
				// Serialization comes after MarkBrokenToolPaths, so the saved XML includes the
				// broken flags just computed.
				string toolPathDataStr = XmlHelper.SerializeToXmlString(CamOutputData);
				archive.WriteString("BEGIN_CAMData");
				archive.WriteString(toolPathDataStr);
				archive.WriteString("END_CAMData");
			}

			// MachineSimEnable の保存
			archive.WriteString("BEGIN_MachineSimEnable");
			// bool.ToString gives "True" or "False", which Convert.ToBoolean parses back on read.
			archive.WriteString(MachineSimEnable.ToString());
			archive.WriteString("END_MachineSimEnable");
			// ------------------------
			// 最後に付帯するダミーデータ
			archive.WriteString("BEGIN_IxneRa_Dummy");

			// Trailing filler block. The reader treats BEGIN_IxneRa_Dummy as unknown and skips to
			// its END_ tag.
			archive.WriteString("IxneRa Last DataArea");

			archive.WriteString("END_IxneRa_Dummy");
		}

		/// <summary>
		/// expected が見つかるまで読み進める（読み飛ばした内容は出力する）
		/// </summary>
		private bool ReadString_UntilFind(BinaryArchiveReader ar, string expected)
		{
			string oneString;
			// Reads one string at a time and logs each string it skips. It returns false if the
			// archive ends first; ReadDocument ignores that result.
			while (!ar.AtEnd())
			{
				oneString = ar.ReadString();
				if (oneString == expected)
				{
					Rhino.RhinoApp.WriteLine("Found " + oneString + " - as expected");
					return true;
				}
				else
				{
					Rhino.RhinoApp.WriteLine("Skip reading " + oneString);
				}
			}
			return false;
		}
		protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
		{
			// Import and insert return before clearing or reading, so the current document's CAM
			// data is left as it is.
			if (options.ImportMode || options.InsertMode) return; // ignore

			CamOutputData.Clear();

			base.ReadDocument(doc, archive, options);

			// Reading Process
			GCodeText = "";
			// Marking the simulation as updated even without a G-code block tells it the text was
			// reset to empty.
			GCodeSimUpdated = true;

			try
			{
				// must first readable string
				string pluginName = archive.ReadString();
				// The first string must be the name WriteDocumentCore writes first. Otherwise
				// nothing else is read.
				if (pluginName != "IxneRaPlugIn") return;

				while (!archive.AtEnd())
				{
					string firstSrt = archive.ReadString();

					if (firstSrt == "BEGIN_GCodeText")
					{
						Rhino.RhinoApp.WriteLine(firstSrt + " - Found data block for GCodeText");
						GCodeText = archive.ReadString();
						GCodeSimUpdated = true;
						Rhino.RhinoApp.WriteLine("GCodeText=" + BaseUtils.HeadString(GCodeText, 100));
						ReadString_UntilFind(archive, "END_GCodeText");
					}
					else if (firstSrt == "BEGIN_CAMData")
					{
						Rhino.RhinoApp.WriteLine(firstSrt + " - Found data block for CAMData");
						string camDataString = archive.ReadString();
						Rhino.RhinoApp.WriteLine("xml=" + BaseUtils.HeadString(camDataString, 100));
						// This replaces the CamOutput object outright, so the Clear above only
						// affected the object it replaces.
						CamOutput camOutData = XmlHelper.DeserializeFromXmlString<CamOutput>(camDataString);
						CamOutputData = camOutData;
						CAMDataUpdated = true;
						ReadString_UntilFind(archive, "END_CAMData");
					}
					else if (firstSrt == "BEGIN_MachineSimEnable")
					{
						Rhino.RhinoApp.WriteLine(firstSrt + " - Found data block for MachineSimEnable");
						string wkString = archive.ReadString();
						// Text other than "True" or "False" in any letter case throws
						// FormatException. The catch below then stops reading the remaining
						// blocks.
						MachineSimEnable = Convert.ToBoolean(wkString);
						ReadString_UntilFind(archive, "END_MachineSimEnable");
					}
					else
					{
						// An unrecognised BEGIN_X block is skipped up to its matching END_X, so
						// the other blocks in the file still load.
						if (firstSrt.StartsWith("BEGIN_"))
						{
							string unknownBlockName = firstSrt.Substring("BEGIN_".Length);
							Rhino.RhinoApp.WriteLine(firstSrt + " - Unknown data block: " + unknownBlockName + ", skipping...");
							ReadString_UntilFind(archive, "END_" + unknownBlockName);
						}
						else
						{
							// A stray string that is not a block tag is dropped, and the loop
							// reads the next one.
							Rhino.RhinoApp.WriteLine("Unexpected identifier: " + firstSrt + ", skipping...");
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure ends reading. Whatever was assigned before the failure stays in
				// place.
				Rhino.RhinoApp.WriteLine("Error reading document data: " + e.Message);
			}
		}
	}
}
