/*
 * Renames profile data files from old names to new ones once at startup. Each name pair is
 * combined with each data kind, and a file moves only when the source exists and the target does
 * not. Existing targets are therefore never overwritten.
 */
using System;
using System.IO;

namespace ELVOVEX.Libs {
	/// <summary>
	/// 旧プロファイル名（user / demo1 / demo2 / demo3）から新名称（user0 / @demo1 / @demo2 / @demo3）への
	/// 起動時ファイル移行を担うクラス。
	/// </summary>
	public static class LegacyProfileMigration {
		/// <summary>旧プロファイル名 → 新名称の移行対象一覧。ファイル名は "&lt;名前&gt;.&lt;種別&gt;.dat"（種別 = machines / tools / paths）。</summary>
		static readonly (string From, string To)[] Renames = [("user", "user0"), ("demo1", "@demo1"), ("demo2", "@demo2"), ("demo3", "@demo3")];
		/// <summary>
		/// Each old name is paired with every kind listed here.
		/// </summary>
		static readonly string[] Kinds = ["machines", "tools", "paths"];

		/// <summary>
		/// 旧ファイルを新名称へリネーム移行する。
		/// 移行先ファイルが既にあれば旧ファイルは触れない。失敗はログに記録する。
		/// </summary>
		public static void Run() {
			// One exception stops the remaining renames and is logged.
			try {
				string folder = ElvovexDataStore.PropertyFolder();
				if (!Directory.Exists(folder)) return;
				foreach ((string from, string to) in Renames) {
					foreach (string kind in Kinds) {
						string src = Path.Combine(folder, $"{from}.{kind}.dat");
						string dst = Path.Combine(folder, $"{to}.{kind}.dat");
						// Skipping an existing destination keeps the old file in place.
						if (File.Exists(src) && !File.Exists(dst)) {
							File.Move(src, dst);
							Log.InfoRaw($"プロファイル移行: {from}.{kind}.dat → {to}.{kind}.dat");
						}
					}
				}
			} catch (Exception ex) {
				Log.Error(ex, "旧プロファイル名の移行に失敗しました");
			}
		}
	}
}
