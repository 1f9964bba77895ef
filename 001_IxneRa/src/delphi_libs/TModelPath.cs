/*
 * Reads and writes a toolpath model: an ordered list of path points kept in a line-based text file
 * with a fixed header, plus a build-parameter file whose name is the model path with ".bld"
 * appended. LoadFromFile reads the build parameters first, then the header with its tool and
 * finishing lines, then one comma-separated point per line, either replacing or appending to the
 * list. SaveToFile writes the same header layout, so a saved file can be read back. A second path,
 * reached through CamPath, is created on first access and has IsCamPath set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Rhino.Geometry;

namespace OLD_DELPHI
{
    /// <summary>
    /// Carries only a message, which is passed to the base Exception.
    /// </summary>
    public class ModelPathException : Exception
    {
        public ModelPathException(string message) : base(message) { }
    }

    public partial class ToolData
    {
    }

    public partial class FinishingItem
    {
    }
    
    public partial class TModelPath : List<TModelPathPoint>
    {
        private bool isDirtyCamPath = true;
        /// <summary>
        /// Created lazily by CamPath and null until its first read.
        /// </summary>
        private TModelPath camPath;
        
        /// <summary>
        /// Set after a successful load, or at the start of a save; a failed load leaves it
        /// unchanged.
        /// </summary>
        public string FileName { get; private set; }
        public ToolData Tool { get; private set; }
        public FinishingItem Finishing { get; private set; }
        public string Name { get; set; }
        /// <summary>
        /// The first access creates an empty path with IsCamPath set and keeps it, so later calls
        /// return that same instance.
        /// </summary>
        public TModelPath CamPath 
        { 
            get 
            {
                if (camPath == null)
                {
                    camPath = new TModelPath { IsCamPath = true };
                }
                return camPath;
            }
        }
        public bool IsCamPath { get; set; }
        
        /// <summary>
        /// Tool and Finishing are created here so loading and saving can call their conversion
        /// methods without null checks; a path made by CamPath gets its own pair as well.
        /// </summary>
        public TModelPath()
        {
            Tool = new ToolData();
            Finishing = new FinishingItem();
        }

        /// <summary>
        /// Returns false when the file is missing or a number fails to parse. loadTool decides
        /// whether the tool and finishing lines replace the current settings, and appendMode keeps
        /// the existing points instead of clearing them.
        /// </summary>
        public bool LoadFromFile(string fileName, bool loadTool, bool appendMode = false)
        {
            if (!File.Exists(fileName))
                return false;

            isDirtyCamPath = true;

            // Load build parameters
            string tmpName = fileName + ".bld";
            // A missing or unreadable .bld file does not stop the load: the error is written to
            // the console and point loading goes on.
            try
            {
                ReadBuildParam(tmpName);
            }
            catch (Exception ex)
            {
                // Handle ReadBuildParam error
                Console.WriteLine($"Error reading build parameters: {ex.Message}");
            }

            using (var sr = new StreamReader(fileName))
            {
                try
                {
                    // Read header
                    sr.ReadLine(); // #MODEL 1.0
                    // The second, third and fifth header lines are skipped. This matches what
                    // SaveToFile writes: the marker, two blank lines, tool, a blank line,
                    // finishing, the format word, then ten blank lines.
                    sr.ReadLine();
                    sr.ReadLine();
                    string toolLine = sr.ReadLine();
                    // An empty tool line leaves the current Tool unchanged even when loadTool is
                    // true.
                    if (loadTool && !string.IsNullOrEmpty(toolLine))
                        Tool.ConvertFromString(toolLine);

                    sr.ReadLine();
                    string finishingLine = sr.ReadLine();
                    if (loadTool && !string.IsNullOrEmpty(finishingLine))
                        Finishing.ConvertFromString(finishingLine);

                    string format = sr.ReadLine(); // ASCII or BIN
                    for (int i = 0; i < 10; i++)
                        sr.ReadLine();

                    // Clearing happens only after the header has been read; in append mode the new
                    // points follow the existing ones.
                    if (!appendMode)
                        Clear();

                    if (format == "BIN")
                    {
                        throw new NotImplementedException("Binary file reading not yet implemented");
                    }

                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank lines and lines starting with # count as comments and are skipped.
                        if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
                            continue;

                        string[] parts = line.Split(',');
                        // Lines with fewer than three fields are ignored rather than failing the
                        // load.
                        if (parts.Length < 3) continue;

                        var item = new TModelPathPoint();
                        item.Pp = new Point3d(
                            float.Parse(parts[0], CultureInfo.InvariantCulture),
                            float.Parse(parts[1], CultureInfo.InvariantCulture), 
                            float.Parse(parts[2], CultureInfo.InvariantCulture)
                        );

                        // Only lines with at least 20 fields carry the full record. With 3 to 19
                        // fields only Pp is set, and every other member stays as the new
                        // TModelPathPoint has it. For example, "1,2,3" gives a point at (1,2,3)
                        // and nothing more.
                        if (parts.Length >= 20)
                        {
                            item.Pv = new Vector3d(
                                float.Parse(parts[3], CultureInfo.InvariantCulture),
                                float.Parse(parts[4], CultureInfo.InvariantCulture),
                                float.Parse(parts[5], CultureInfo.InvariantCulture)
                            );
                            item.Pa = new Vector3d(
                                float.Parse(parts[6], CultureInfo.InvariantCulture),
                                float.Parse(parts[7], CultureInfo.InvariantCulture),
                                float.Parse(parts[8], CultureInfo.InvariantCulture)
                            );
                            item.Pc = new Vector3d(
                                float.Parse(parts[9], CultureInfo.InvariantCulture),
                                float.Parse(parts[10], CultureInfo.InvariantCulture),
                                float.Parse(parts[11], CultureInfo.InvariantCulture)
                            );
                            item.Kp = new Point3d(
                                float.Parse(parts[12], CultureInfo.InvariantCulture),
                                float.Parse(parts[13], CultureInfo.InvariantCulture),
                                float.Parse(parts[14], CultureInfo.InvariantCulture)
                            );
                            item.Kc = new Vector3d(
                                float.Parse(parts[15], CultureInfo.InvariantCulture),
                                float.Parse(parts[16], CultureInfo.InvariantCulture),
                                float.Parse(parts[17], CultureInfo.InvariantCulture)
                            );
                            item.Cd = int.Parse(parts[18]);
                            item.Speed = float.Parse(parts[19], CultureInfo.InvariantCulture);
                            // An optional 21st field goes into SMemo with its surrounding double
                            // quotes removed.
                            if (parts.Length >= 21)
                                item.SMemo = parts[20].Trim('"');
                        }

                        Add(item);
                    }

                    FileName = fileName;
                    return true;
                }
                catch (FormatException)
                {
                    // Handle parsing errors
                    Console.WriteLine("Error parsing file: Invalid data format");
                    // On a parse failure the list keeps whatever was cleared or added before the
                    // bad line, and FileName is not updated.
                    return false;
                }
            }
        }

        /// <summary>
        /// basePath is treated as a directory. Both files are named from BuildParam.OutputFileName
        /// inside it, and the parameter file gets the ".bld" suffix that LoadFromFile looks for
        /// next to the model file.
        /// </summary>
        public void SaveToFile(string basePath)
        {
            basePath = Path.GetFullPath(basePath);

            // Create BuildParam file
            string paramPath = Path.Combine(basePath, BuildParam.OutputFileName + ".bld");
            WriteBuildParam(paramPath);

            // Create main model file
            string modelPath = Path.Combine(basePath, BuildParam.OutputFileName);
            // FileName is set before anything is written, so it changes even if writing then
            // fails.
            FileName = modelPath;

            using (var sw = new StreamWriter(modelPath))
            {
                sw.WriteLine("#MODEL 1.0");
                sw.WriteLine("");
                sw.WriteLine("");
                sw.WriteLine(Tool.ConvertToString());
                sw.WriteLine("");
                sw.WriteLine(Finishing.ConvertToString());
                sw.WriteLine("ASCII");
                // These ten blank lines fill the block that LoadFromFile skips after the format
                // line.
                for (int i = 0; i < 10; i++)
                    sw.WriteLine("");
                // Each point is written with its ToString, one per line. To round-trip, that text
                // must hold comma-separated fields in the order LoadFromFile parses them.
                foreach (var item in this)
                    sw.WriteLine(item.ToString());
            }
        }
    }
}
