/*
 * A list of Guids that can write its count and comma-joined contents as one line to a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ELVOVEX.Libs
{
    /// <summary>ツールパス図形IDの並び（Zレイヤ1段分など）。XmlSerializer では Guid 要素の並びになる</summary>
    public class ListGuid : List<Guid>
    {
        public void DebugWrite(StreamWriter sw)
        {
            sw.WriteLine($"Count={Count} " + string.Join(",", this));
        }
    }
}
