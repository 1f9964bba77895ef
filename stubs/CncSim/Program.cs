// Stand-in for the outside CNC simulator (AlbenoCNCSim) that ElvovexCncSimExport starts, written from the job it is given:
// it simulates nothing; it reads the settings file, the tool table and stock it names, and the NC file, and reports what it read.
// Usage: mono CncSim.exe --settings <job>/cncsim.settings.json <job>/<name>.nc   → prints the report and writes it to <job>/cncsim.run.txt
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace CncSim;

static class Program
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static int Main(string[] args)
    {
        int i = Array.IndexOf(args, "--settings");
        string settings = i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        string nc = args.Where((a, k) => k != i && k != i + 1).FirstOrDefault();
        if (settings == null || nc == null || !File.Exists(settings) || !File.Exists(nc))
        {
            Console.Error.WriteLine("usage: CncSim --settings <cncsim.settings.json> <file.nc> (both files must exist)");
            return 2;
        }
        string dir = Path.GetDirectoryName(Path.GetFullPath(settings));
        var sb = new StringBuilder();
        using (var json = JsonDocument.Parse(File.ReadAllText(settings)))
        {
            var root = json.RootElement;
            var s = root.GetProperty("settings");
            var m = s.GetProperty("machine");
            string turn = m.TryGetProperty("axes", out var axes) ? string.Concat(axes.EnumerateObject().Select(p => p.Name.ToUpperInvariant())) : "";
            sb.AppendLine("schema: " + root.GetProperty("schema").GetString());
            sb.AppendLine($"machine: XYZ{turn} rapid={m.GetProperty("rapid").GetDouble().ToString(Inv)}");

            string toolTable = Path.Combine(dir, m.GetProperty("toolTablePath").GetString());
            var tools = File.Exists(toolTable)
                ? File.ReadAllLines(toolTable).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Skip(1).ToList() : new List<string>();
            sb.AppendLine($"tools: {tools.Count}" + string.Concat(tools.Select(t => " T" + t.Split(',')[0])));

            if (!root.TryGetProperty("job", out var job) || !job.TryGetProperty("stock", out var stock)) sb.AppendLine("stock: none");
            else if (stock.GetProperty("shape").GetString() == "box")
                sb.AppendLine("stock: box size=" + Vec(stock.GetProperty("size").GetProperty("pos").EnumerateArray().Select(e => e.GetDouble()))
                    + " center=" + Vec(stock.GetProperty("center").GetProperty("pos").EnumerateArray().Select(e => e.GetDouble())));
            else sb.AppendLine("stock: " + Stl(Path.Combine(dir, stock.GetProperty("meshPath").GetString())));
        }
        var lines = File.ReadAllLines(nc);
        sb.AppendLine($"nc: {Path.GetFileName(nc)} lines={lines.Length}");
        File.WriteAllText(Path.Combine(dir, "cncsim.run.txt"), sb.ToString());
        Console.Write(sb);
        return 0;
    }

    static string Vec(IEnumerable<double> v) => string.Join(",", v.Select(d => d.ToString("0.###", Inv)));

    /// <summary>Binary STL: triangle count and the size of its bounding box.</summary>
    static string Stl(string path)
    {
        if (!File.Exists(path)) return "mesh missing " + path;
        using var r = new BinaryReader(File.OpenRead(path));
        r.ReadBytes(80);
        uint n = r.ReadUInt32();
        double[] min = { double.MaxValue, double.MaxValue, double.MaxValue }, max = { double.MinValue, double.MinValue, double.MinValue };
        for (uint t = 0; t < n; t++)
        {
            r.ReadBytes(12);
            for (int k = 0; k < 9; k++)
            {
                double c = r.ReadSingle();
                min[k % 3] = Math.Min(min[k % 3], c);
                max[k % 3] = Math.Max(max[k % 3], c);
            }
            r.ReadUInt16();
        }
        return $"mesh triangles={n} size=" + Vec(min.Select((v, k) => max[k] - v));
    }
}
