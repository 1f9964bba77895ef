/*
 * Holds the simulation stock as either a box or a triangle mesh in millimetres, writes that mesh
 * as binary STL, and carries the export result together with its list of error and warning issues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ELVOVEX.Libs
{
    /// <summary>AlbenoCNCSim の素材: 箱（Size/Center [mm]）またはメッシュ</summary>
    public class CncSimStock
    {
        /// <summary>
        /// Both arrays are indexed 0, 1, 2 for x, y, z.
        /// </summary>
        public double[] Size = new double[3];
        public double[] Center = new double[3];
        public CncSimStockMesh Mesh;
    }

    /// <summary>素材メッシュ [mm]: Vertices = x,y,z の並び、Triangles = 頂点番号3つずつ（外向き）</summary>
    public class CncSimStockMesh
    {
        public double[] Vertices = new double[0];
        public int[] Triangles = new int[0];

        /// <summary>
        /// Integer division, so 7 indices give 2 triangles and the trailing index is ignored.
        /// </summary>
        public int TriangleCount => Triangles.Length / 3;

        /// <summary>バイナリSTLで書き出す。offset（先頭3要素、null可）を各頂点に足す</summary>
        public void WriteBinaryStl(string path, double[] offset)
        {
            // GetFullPath resolves a relative path against the current directory before the parent
            // folder is created.
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // Missing offset elements count as 0: an offset of {10} shifts only x by 10.
            double ox = offset?.Length > 0 ? offset[0] : 0, oy = offset?.Length > 1 ? offset[1] : 0, oz = offset?.Length > 2 ? offset[2] : 0;

            using var w = new BinaryWriter(File.Create(path));
            // Binary STL layout: an 80-byte header (an ASCII label followed by zero bytes), a
            // uint32 triangle count, then 50 bytes per triangle made of 12 floats and a uint16
            // attribute.
            var header = new byte[80];
            Encoding.ASCII.GetBytes("IxneRa CncSim stock").CopyTo(header, 0);
            w.Write(header);
            w.Write((uint)TriangleCount);
            var p = new double[9];
            for (int t = 0; t < TriangleCount; t++)
            {
                for (int k = 0; k < 3; k++)
                {
                    // Turns a vertex number into its first element in the flat array; vertex 2
                    // reads elements 6, 7 and 8.
                    int v = Triangles[t * 3 + k] * 3;
                    p[k * 3] = Vertices[v] + ox;
                    p[k * 3 + 1] = Vertices[v + 1] + oy;
                    p[k * 3 + 2] = Vertices[v + 2] + oz;
                }
                double ux = p[3] - p[0], uy = p[4] - p[1], uz = p[5] - p[2];
                double vx = p[6] - p[0], vy = p[7] - p[1], vz = p[8] - p[2];
                // Normal = (p1 - p0) × (p2 - p0), so vertices listed counter-clockwise as seen
                // from outside give an outward normal.
                double nx = uy * vz - uz * vy, ny = uz * vx - ux * vz, nz = ux * vy - uy * vx;
                double len = Math.Sqrt(nx * nx + ny * ny + nz * nz);
                // A degenerate triangle has length 0 and is written with a zero normal.
                if (len > 0) { nx /= len; ny /= len; nz /= len; }
                w.Write((float)nx); w.Write((float)ny); w.Write((float)nz);
                foreach (double c in p) w.Write((float)c);
                w.Write((ushort)0);
            }
        }
    }

    /// <summary>出力時の検証結果1件（Line=0 は行に依らない指摘）</summary>
    public class CncSimIssue
    {
        public int Line;
        public bool IsError;
        public string Message = "";

        public override string ToString() =>
            (IsError ? "[エラー] " : "[警告] ") + (Line > 0 ? $"{Line}行: " : "") + Message;
    }

    /// <summary>CncSimJobBuilder.Export の結果</summary>
    public class CncSimExportResult
    {
        public string JobDir = "";
        public string NcPath = "";
        public List<CncSimIssue> Issues = new List<CncSimIssue>();

        /// <summary>
        /// Each issue is either an error or a warning, so the two counts add up to Issues.Count.
        /// </summary>
        public int ErrorCount => Issues.Count(i => i.IsError);
        public int WarningCount => Issues.Count(i => !i.IsError);
    }
}
