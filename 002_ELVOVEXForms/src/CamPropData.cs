/*
 * Holds three property lists (machines, tools, paths) and moves them between memory and disk in
 * two ways: per-profile ".dat" files in the property folder, and one UTF-8 XML document holding
 * the whole object. LoadFromLocalFile gets each list's path from ResolveLoadPath, which prefers
 * the current profile's file and otherwise falls back to the Default file. It also gathers the
 * names of the absent profile files so that a single message box can list them all.
 * SaveToLocalFile always writes under the current profile name, so after a fallback load the next
 * save creates the profile's own files.
 */
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ELVOVEX.Forms
{
	/// <summary>
	/// プロパティデータ格納構造
	/// </summary>
	public class CamPropertyData
	{
		public MachineDataList Machines;
		public ToolDataList Tools;
		public PathDataList Paths;
		/// <summary>
		/// Set only by LoadFromXML, to the path actually opened; as a public field it is also
		/// written by SaveToXML.
		/// </summary>
		public String FileName = "";

		/// <summary>
		/// Starts with empty lists; XmlSerializer also needs this public parameterless constructor.
		/// </summary>
		public CamPropertyData()
		{
			Machines = new MachineDataList();
			Tools = new ToolDataList();
			Paths = new PathDataList();
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("Machines:" + Machines.ToString());
			sb.Append("Tools:" + Tools.ToString());
			sb.Append("Paths:" + Paths.ToString());
			return sb.ToString();
		}

		// ローカルEXEのフォルダを参照する。見つからない場合は Default データを読み込んで通知する
		public void LoadFromLocalFile()
		{
			var dataFolder  = ElvovexDataStore.PropertyFolder();
			var missing     = new List<String>();

			// For example, if the profile has only its tools file, machines and paths load from
			// the Default files and the message lists two lines.
			Machines  = MachineDataList.Load(ResolveLoadPath(dataFolder, "machines", missing));
			Tools     = ToolDataList.Load(ResolveLoadPath(dataFolder, "tools",   missing));
			Paths     = PathDataList.Load(ResolveLoadPath(dataFolder, "paths",   missing));

			if (missing.Count > 0)
			{
				var tt = new StringBuilder();
				foreach (var it in missing)
				{
					tt.AppendLine($"{it}が無いので標準のものを生成します。");
				}
				MessageBox.Show(tt.ToString());
			}
		}

		/// <summary>プロファイル版があればそれ、なければ Default 版にフォールバックする。</summary>
		private static string ResolveLoadPath(string dataFolder, string kind, List<String> missing)
		{
			var profile   = ElvovexDataStore.PropertyProfile;
			var profilePath = Path.Combine(dataFolder, $"{profile}.{kind}.dat");
			if (File.Exists(profilePath))
			{
				return profilePath;
			}
			missing.Add($"{profile}.{kind}.dat");
			return Path.Combine(dataFolder, $"Default.{kind}.dat");
		}

		// ローカルEXEのフォルダに、現在のプロファイルの名前で保存する。
		public void SaveToLocalFile()
		{
			var dataFolder = ElvovexDataStore.PropertyFolder();
			var profile    = ElvovexDataStore.PropertyProfile;
			Machines.Save(Path.Combine(dataFolder, profile + ".machines.dat"));
			Tools   .Save(Path.Combine(dataFolder, profile + ".tools.dat"));
			Paths   .Save(Path.Combine(dataFolder, profile + ".paths.dat"));
		}

		#region メソッド

		public static CamPropertyData LoadFromXML(String fileName)
		{
			using (StreamReader sr = new StreamReader(fileName,
					Encoding.GetEncoding("utf-8")))
			{
				XmlSerializer xs = new XmlSerializer(typeof(CamPropertyData));
				CamPropertyData data = (CamPropertyData)xs.Deserialize(sr);
				data.FileName = fileName;
				return data;
			}
		}
		public void SaveToXML(String fileName)
		{
			using (StreamWriter sw = new StreamWriter(fileName, false,
					Encoding.GetEncoding("utf-8")))
			{
				XmlSerializer xs = new XmlSerializer(this.GetType());
				xs.Serialize(sw, this);

			}
		}
		#endregion
	}
}
