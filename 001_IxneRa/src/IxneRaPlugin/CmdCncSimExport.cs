/*
 * Writes a simulator job folder from G-code, machine data, tool data and optional stock, and can
 * launch the simulator straight away. The G-code comes from the file selected in the CAM panel,
 * together with that file's machine. Failing that, the user picks a file in a dialog and the
 * current machine is used. A license check follows, then stock comes from the plugin's StockMesh
 * or from a bounding-box pick. The user then chooses a destination folder and confirms any
 * overwrite, and CncSimJobBuilder.Export writes the job. A one-shot flag set by the CAM panel
 * decides between launching and showing a summary dialog.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static ELVOVEX.Forms.ElvovexRhinoWinForms;

namespace IxneRa
{
	/// <summary>
	/// 【AlbenoCNCSim出力】Gコードファイル・機械・工具情報から、AlbenoCNCSimの
	/// ジョブフォルダ（cncsim.settings.json ほか）を生成する。
	/// CAMパネルから実行指定された場合は、生成完了後にシミュレーションを即時起動する。
	/// </summary>
	public class CmdCncSimExport : Command
	{
		public CmdCncSimExport() { Instance = this; }
		public static CmdCncSimExport Instance { get; private set; }
		public override string EnglishName => "ElvovexCncSimExport";

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
			=> ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc));

		private Result RunCommandCore(RhinoDoc doc)
		{
			var instance = IxneRaPlugin.Instance;
			bool runAfterExport = instance.PresetCncSimExportRunAfterFromCAMPanel ?? false;
			// The flag is cleared before any prompt, so a cancelled run still consumes it and a
			// later run from elsewhere does not launch.
			instance.PresetCncSimExportRunAfterFromCAMPanel = null;  // 一度きりのフラグは消費する

			string gcode;
			MachineData2 machine;
			string jobName;
			var selectedFile = instance.MainUIPanel?.GetSelectedGCodeFile();
			// The panel file is used only if its path is set and the file exists; otherwise the
			// dialog path runs.
			if (selectedFile != null && !string.IsNullOrEmpty(selectedFile.FilePath) && File.Exists(selectedFile.FilePath))
			{
				// CAMパネルで選択中のGコードファイルをそのまま使う（ファイル選択ダイアログは出さない）
				machine = selectedFile.Machine;
				gcode = SimPackageOps.ReadGCodeFile(selectedFile.FilePath, machine);
				jobName = Path.GetFileNameWithoutExtension(selectedFile.FilePath);
				RhinoApp.WriteLine("CAMパネルで選択中のGコードを使用: " + selectedFile.FilePath);
			}
			else
			{
				// フォールバック：ファイルを選択し、現在の機械設定を使う
				var dlg = new Rhino.UI.OpenFileDialog
				{
					Title = "Gコードファイルを選択",
					Filter = "テキスト/Gコード (*.txt;*.gcd;*.g;*.nc)|*.txt;*.gcd;*.g;*.nc|すべてのファイル (*.*)|*.*",
					InitialDirectory = ElvovexUtilsFile.GetGCodeDir()
				};
				if (!dlg.ShowOpenDialog())
					return Result.Cancel;

				machine = instance.CamProperty?.Machines?.GetCurrentItem();
				if (machine == null)
				{
					ElvovexSafe.NotifyFailure("現在の機械が選択されていません（CAM設定を確認してください）。", "AlbenoCNCSim出力エラー");
					return Result.Failure;
				}
				gcode = SimPackageOps.ReadGCodeFile(dlg.FileName, machine);
				jobName = Path.GetFileNameWithoutExtension(dlg.FileName);
			}

			if (machine == null)
			{
				ElvovexSafe.NotifyFailure("Gコードに対応する機械設定がありません。", "AlbenoCNCSim出力エラー");
				return Result.Failure;
			}
			if (string.IsNullOrWhiteSpace(gcode))
			{
				ElvovexSafe.NotifyFailure("Gコードが空です。", "AlbenoCNCSim出力エラー");
				return Result.Failure;
			}
			// A failed license check cancels the command.
			if (!ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(machine.AxisConfig.MachineAxis)) return Result.Cancel;

			// 素材の指定（ElvovexSetStockで指定済みならダイアログなしでそれを使う。なければ選択ダイアログ）
			CncSimStock stock;
			// A stock mesh set by ElvovexSetStock takes priority, and no prompt appears.
			if (instance.StockMesh != null)
			{
				stock = new CncSimStock { Mesh = instance.StockMesh };
				RhinoApp.WriteLine($"ElvovexSetStock で指定した素材メッシュを使用します（{instance.StockMesh.TriangleCount} 三角形）。");
			}
			else
			{
				// The stock may be null when the user presses Enter or no valid box results; only
				// a cancel flag stops the command.
				stock = PickStock(doc, out bool stockPickCancelled);
				if (stockPickCancelled) return Result.Cancel;
			}

			// 出力先フォルダ（ジョブフォルダはこの中に作る）
			var folderDlg = new FolderBrowserDialog
			{
				Description = $"AlbenoCNCSim用ジョブフォルダの保存先（この中に「{jobName}」フォルダを作ります）",
				SelectedPath = ElvovexDataStore.SimWorkFolder(),
				ShowNewFolderButton = true
			};
			if (folderDlg.ShowDialog() != DialogResult.OK)
				return Result.Cancel;

			// 同名フォルダが既にあり中身がある場合は上書き確認
			string jobDir = Path.Combine(folderDlg.SelectedPath, SimPackageIO.SanitizeName(jobName));
			// An existing empty folder is reused without asking.
			if (Directory.Exists(jobDir) && Directory.EnumerateFileSystemEntries(jobDir).Any())
			{
				var confirm = MessageBox.Show(
					"フォルダ\n" + jobDir + "\nは既に存在します。同名のファイルを上書きして続行しますか？",
					"AlbenoCNCSim出力", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (confirm != DialogResult.OK)
					return Result.Cancel;
			}

			var res = CncSimJobBuilder.Export(jobDir, jobName, gcode, machine, instance.CamProperty?.Tools, stock, stdFrame: true);
			foreach (var issue in res.Issues)
				Log.Information("AlbenoCNCSim出力: {Issue}", issue.ToString());

			// 通知メッセージ
			string msg = $"AlbenoCNCSim用ジョブを出力しました。\n{jobDir}\n\n" +
				$"エラー {res.ErrorCount} 件 / 警告 {res.WarningCount} 件";
			// At most 8 issues are listed. With 11 issues, 8 are shown followed by a "3 more"
			// line.
			if (res.Issues.Count > 0)
			{
				msg += "\n\n" + string.Join("\n", res.Issues.Take(8).Select(i => "・" + i.Message));
				if (res.Issues.Count > 8) msg += $"\n…ほか {res.Issues.Count - 8} 件（export_report.txt を参照）";
			}

			// Warnings do not block the launch, but any error shows the summary instead, even when
			// a launch was requested.
			if (runAfterExport && res.ErrorCount == 0)
			{
				// CAM経由の自動実行時は完了ダイアログを挟まず即時起動する
				Log.Information("AlbenoCNCSim用ジョブを出力しました: {Dir}", jobDir);
				LaunchCncSim(instance.Config.CncSimExePath, jobDir, res.NcPath);
			}
			else
			{
				ElvovexRhinoWinForms.MessageOK(msg, "AlbenoCNCSim出力");
			}

			return Result.Success;
		}

		/// <summary>設定済みのSakiCNCSimを出力ジョブで起動する（--settings にジョブの cncsim.settings.json、
		/// 引数にNCファイル）</summary>
		/// <param name="exePath">AlbenoCNCSim本体のパス（ConfigForm の「SIM」タブで設定）</param>
		private static void LaunchCncSim(string exePath, string jobDir, string ncPath)
		{
			if (string.IsNullOrWhiteSpace(exePath) || !File.Exists(exePath))
			{
				ElvovexSafe.NotifyFailure(
					"AlbenoCNCSim本体のパスが未設定、またはファイルがありません。" +
					"ConfigForm の「SIM」タブで設定してください。\n" +
					"ジョブフォルダは出力済みです。\n" + jobDir,
					"AlbenoCNCSim起動エラー");
				return;
			}
			try
			{
				var psi = new ProcessStartInfo(exePath)
				{
					WorkingDirectory = Path.GetDirectoryName(exePath) ?? "",
					UseShellExecute = false
				};
				psi.ArgumentList.Add("--settings");
				psi.ArgumentList.Add(Path.Combine(jobDir, "cncsim.settings.json"));
				psi.ArgumentList.Add(ncPath);
				Process.Start(psi);
			}
			catch (Exception ex)
			{
				ElvovexSafe.NotifyFailure("AlbenoCNCSimの起動に失敗しました。\n" + ex.Message, "AlbenoCNCSim起動エラー");
			}
		}

		/// <summary>
		/// 素材指定（Enterでスキップ）。図形を選択し、
		/// そのバウンディングボックスの和を素材の寸法・位置とする
		/// </summary>
		private static CncSimStock? PickStock(RhinoDoc doc, out bool cancelled)
		{
			cancelled = false;
			var go = new GetObject();
			go.SetCommandPrompt("素材とする図形を選択（Enterで省略）");
			go.GeometryFilter = Rhino.DocObjects.ObjectType.AnyObject;
			go.AcceptNothing(true);
			go.SubObjectSelect = false;  // サブオブジェクト選択を許可しない（常にオブジェクト単位）
			go.GroupSelect = true;       // グループ単位でも選択できる（グループ内の全図形のBBoxの和を採用）
			var res = go.GetMultiple(1, 0);  // 0=上限なし
			if (res == GetResult.Nothing) return null;   // Enter等
			if (res != GetResult.Object) { cancelled = true; return null; }

			// 選択した全図形のワールド座標のバウンディングボックスの和集合
			var union = Rhino.Geometry.BoundingBox.Empty;
			// Boxes of every selected object are merged, and null geometry is skipped.
			for (int i = 0; i < go.ObjectCount; i++)
			{
				var geo = go.Object(i).Geometry();
				if (geo != null) union.Union(geo.GetBoundingBox(accurate: true));
			}
			if (!union.IsValid) return null;
			// NCはmm固定。モデル単位→mm倍率で揃える
			double scale = Rhino.RhinoMath.UnitScale(doc.ModelUnitSystem, Rhino.UnitSystem.Millimeters);
			var mn = union.Min;
			var mx = union.Max;
			return new CncSimStock
			{
				Size = new[] { (mx.X - mn.X) * scale, (mx.Y - mn.Y) * scale, (mx.Z - mn.Z) * scale },
				Center = new[] { (mn.X + mx.X) / 2 * scale, (mn.Y + mx.Y) / 2 * scale, (mn.Z + mx.Z) / 2 * scale }
			};
		}
	}
}
