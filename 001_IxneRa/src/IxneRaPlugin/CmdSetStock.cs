/*
 * Sets or clears the plugin-wide stock mesh that ElvovexCncSimExport uses in place of its own
 * stock prompt. Pressing Enter clears it. Otherwise TryCreateClosedMesh must convert each selected
 * object, and the parts are appended into one mesh. TryCreateStockMesh then scales that mesh to
 * millimetres. Any failure returns early and leaves the previous stock unchanged.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;

namespace IxneRa
{
	/// <summary>
	/// 【素材指定】AlbenoCNCSim出力で使う素材を図形から指定する。
	/// 選んだ図形（複数可）はそれぞれ閉じたソリッドまたはメッシュであることが必要で、1つの素材メッシュにまとめる。
	/// 何も選ばずEnter（GetObject は AcceptNothing）で素材をクリアする
	/// </summary>
	public class CmdSetStock : Command
	{
		public CmdSetStock() { Instance = this; }
		public static CmdSetStock Instance { get; private set; }
		public override string EnglishName => "ElvovexSetStock";

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
			=> ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc));

		private Result RunCommandCore(RhinoDoc doc)
		{
			var instance = IxneRaPlugin.Instance;
			var go = new GetObject();
			// When stock already exists, the prompt shows its triangle count and tells the user
			// that Enter clears it.
			go.SetCommandPrompt(instance.StockMesh == null
				? "素材とする閉じたソリッドまたはメッシュを選択"
				: $"素材とする閉じたソリッドまたはメッシュを選択（Enterで現在の素材[{instance.StockMesh.TriangleCount}三角形]をクリア）");
			// ソリッド（ポリサーフェース・押し出し）＋メッシュだけを拾わせる
			go.GeometryFilter = Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Mesh
				| Rhino.DocObjects.ObjectType.Extrusion;
			go.AcceptNothing(true);
			go.SubObjectSelect = false;  // サブオブジェクト選択を許可しない（常にオブジェクト単位）
			go.GroupSelect = true;       // グループ単位でも選択可（グループ内の全図形を素材に含む）

			var res = go.GetMultiple(1, 0);  // 0=上限なし（複数選択して1つの素材として指定できる）
			// Clearing reports Success whether or not stock existed.
			if (res == GetResult.Nothing)  // AcceptNothing → Enterで素材をクリア
			{
				if (instance.StockMesh != null) RhinoApp.WriteLine("素材をクリアしました。");
				else RhinoApp.WriteLine("素材は指定されていません。");
				instance.StockMesh = null;
				return Result.Success;
			}
			if (res != GetResult.Object) return Result.Cancel;

			// モデルの長さ単位 → mm 換算
			double scale = RhinoMath.UnitScale(doc.ModelUnitSystem, Rhino.UnitSystem.Millimeters);

			// 選んだ図形を1つのメッシュにまとめる
			var combined = new Mesh();
			for (int i = 0; i < go.ObjectCount; i++)
			{
				var geo = go.Object(i).Geometry();
				// One object that cannot become a closed mesh aborts the whole selection.
				if (!CncSimStockBuilder.TryCreateClosedMesh(geo, out var part, out string partErr))
				{
					ElvovexSafe.NotifyFailure("素材にできない図形があります。" + Environment.NewLine + partErr, "素材指定エラー");
					return Result.Failure;
				}
				combined.Append(part);  // 各図形の閉じたメッシュを連結
			}

			// mm単位への変換と素材メッシュの作成は CncSimStockBuilder に集約
			if (!CncSimStockBuilder.TryCreateStockMesh(combined, scale, out var stock, out string err))
			{
				ElvovexSafe.NotifyFailure(err + Environment.NewLine + "閉じたソリッドまたはメッシュを指定してください。", "素材指定エラー");
				return Result.Failure;
			}

			// This replaces any previous stock mesh.
			instance.StockMesh = stock;
			RhinoApp.WriteLine($"素材を指定しました（{stock.TriangleCount} 三角形）。ElvovexCncSimExport でSTLとして出力します。Enterのみで再実行するとクリアします。");
			return Result.Success;
		}
	}
}
