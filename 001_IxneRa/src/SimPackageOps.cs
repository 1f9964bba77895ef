/*
 * Writes a SIM package (G-code, an export of the geometry, the machine model files and an XML
 * manifest) to a folder or packs it into one archive, and reads G-code back using the machine's
 * output character set. ExportInteractive asks for a target file, writes every piece into one
 * directory, saves the manifest last and, in zip mode, zips that directory into the chosen file.
 * ExportGeometry changes the document's selection and visibility for a moment and then restores
 * both. IsMachineObject decides which objects are left out.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using ELVOVEX.Libs;

namespace IxneRa
{
    /// <summary>
    /// SIMパッケージ（マニフェスト .smpsim ＋ Gコード ＋ 図形 ＋ 機械モデル）の書出しと Gコード読込の共通処理
    /// </summary>
    public static class SimPackageOps
    {
        /// <summary> Gコードファイルを機械の出力文字コードで読む </summary>
        public static string ReadGCodeFile(string path, MachineData2 machine)
            => File.ReadAllText(path, GCodePostFormatter.GetEncoding(machine?.GCodeOutput?.OutputCharSet ?? GCodeCharSet.Utf8));

        /// <summary>
        /// 保存先を尋ねて SIMパッケージを書き出す。zip=true は作業フォルダ（USER/work/sim/&lt;stem&gt;）を .smpsim_z に固め、
        /// それ以外は保存先フォルダに一式を置く。図形は機械（ELVOVEX_SIM）以外の表示中の図形。
        /// finalPath = 取込に渡すファイル（.smpsim_z またはマニフェスト）
        /// </summary>
        public static bool ExportInteractive(RhinoDoc doc, string stem, string gcode, MachineData machine, bool zip, string docName, out string finalPath)
        {
            // Stays null unless every step succeeds, so it is meaningful only when true is
            // returned.
            finalPath = null;
            string name = SimPackageIO.SanitizeName(stem);
            var dlg = new Rhino.UI.SaveFileDialog
            {
                Title = "SIMパッケージの書出し",
                Filter = zip ? "SIMパッケージ (*.smpsim_z)|*.smpsim_z" : "SIMパッケージ (*.smpsim)|*.smpsim",
                InitialDirectory = ElvovexDataStore.SimWorkFolder(),
                FileName = name + (zip ? SimPackageIO.ZipPackageExt : SimPackageIO.ManifestExt)
            };
            // Cancelling the dialog returns false before any folder or file is touched.
            if (!dlg.ShowSaveDialog()) return false;

            try
            {
                // In zip mode the files are staged in a work folder named after the sanitized stem
                // and packed later. Otherwise they are written next to the manifest the user
                // chose.
                string dir = zip ? SimPackageIO.PrepareWorkDir(name) : Path.GetDirectoryName(dlg.FileName);
                Directory.CreateDirectory(dir);
                // ExportedUtc uses the round-trip "o" format, which is an ISO 8601 UTC timestamp.
                var pkg = new SimPackage
                {
                    GCodeFileName = SimPackageIO.GCodeFileName(name),
                    Machine = machine?.CreateCopy(),
                    SourceDocument = docName ?? "",
                    ExportedUtc = DateTime.UtcNow.ToString("o")
                };
                // A null G-code still produces an empty file. With no machine, the encoding falls
                // back to UTF-8.
                File.WriteAllText(Path.Combine(dir, pkg.GCodeFileName), gcode ?? "", GCodePostFormatter.GetEncoding(machine?.OutputCharSet ?? GCodeCharSet.Utf8));
                // The geometry file name enters the manifest only when an export was written, so a
                // package with nothing to export has no geometry entry.
                if (ExportGeometry(doc, Path.Combine(dir, SimPackageIO.GeometryFileName(name))))
                    pkg.Import3dmFileName = SimPackageIO.GeometryFileName(name);

                // 機械モデル（工具SIMファイルも）を同梱する。取込側はパッケージ内の同名ファイルを使う
                if (pkg.Machine != null)
                    foreach (var model in new[] { pkg.Machine.SimFileName_Machine, pkg.Machine.SimFileName_Tool })
                    {
                        if (string.IsNullOrEmpty(model)) continue;
                        // Relative model names resolve against the machines folder; absolute names
                        // are used as they are.
                        string src = ElvovexUtilsFile.IsAbsolutePath(model) ? model : ElvovexUtilsFile.GetAbsolutePath(ElvovexDataStore.MachinesFolder(), model);
                        // Missing model files are skipped without an error. Existing copies are
                        // overwritten, so a repeated export replaces them.
                        if (File.Exists(src)) File.Copy(src, Path.Combine(dir, Path.GetFileName(src)), true);
                    }

                // In zip mode the manifest goes inside the staged folder, so it ends up in the
                // archive. Otherwise the chosen file is itself the manifest.
                string manifest = zip ? SimPackageIO.ManifestPath(dir, name) : dlg.FileName;
                pkg.SaveToXml(manifest);
                // Zipping runs after SaveToXml, so the archive contains the manifest.
                if (zip) SimPackageIO.ZipDir(dir, dlg.FileName);
                finalPath = dlg.FileName;
                RhinoApp.WriteLine("SIMパッケージを書き出しました: " + finalPath);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and also shown to the user, and finalPath stays null.
                Log.Error(ex, "SIMパッケージの書出しに失敗しました");
                RhUtils.Error("SIMパッケージの書出しに失敗しました: " + ex.Message);
                return false;
            }
        }

        /// <summary> 機械（ELVOVEX_SIM 配下・SIM ブロック）以外の表示中の図形を図形ファイルに書き出す。SIM有効中は非表示の元図形（ワーク）も。対象なしは false </summary>
        private static bool ExportGeometry(RhinoDoc doc, string path)
        {
            if (doc == null) return false;
            // The work objects that are hidden while SIM is active come from the SIM panel.
            // Without that panel this list is empty.
            var simWork = (IxneRaPlugin.Instance?.PanelGSim as SIMPanel)?.SimAutoSelectObjects() ?? new System.Collections.Generic.List<RhinoObject>();
            var objs = doc.Objects.Where(o => !o.IsHidden && !IsMachineObject(doc, o)).Concat(simWork).ToList();
            if (objs.Count == 0) return false;

            // The current selection is saved, because ExportSelected works on the selection and
            // the user's choice must be put back afterwards.
            var prevSel = doc.Objects.GetSelectedObjects(false, false).ToList();
            doc.Objects.UnselectAll();
            RhUtils.VisibleObjects(simWork, true);   // 非表示の図形は選択できないので書出しの間だけ表示する
            foreach (var o in objs) o.Select(true);
            bool ok = doc.ExportSelected(path);
            RhUtils.VisibleObjects(simWork, false);
            doc.Objects.UnselectAll();
            foreach (var o in prevSel) o.Select(true);
            return ok;
        }

        private static bool IsMachineObject(RhinoDoc doc, RhinoObject o)
        {
            if (o is InstanceObject io && io.InstanceDefinition.Name.StartsWith(BlockNameManager.SimBlockName_Header, StringComparison.OrdinalIgnoreCase))
                return true;
            // The layer "ELVOVEX_SIM" and sublayers such as "ELVOVEX_SIM::A" count as machine
            // layers, but "ELVOVEX_SIM2" does not. Case is ignored.
            string layer = doc.Layers[o.Attributes.LayerIndex]?.FullPath ?? "";
            return layer.Equals("ELVOVEX_SIM", StringComparison.OrdinalIgnoreCase) || layer.StartsWith("ELVOVEX_SIM::", StringComparison.OrdinalIgnoreCase);
        }
    }
}
