/*
 * Stores a list of PVLine objects and saves it to, or loads it from, a UTF-8 XML file whose root
 * element is List_PVLine.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace ELVOVEX.Libs
{
  /// <summary>
  /// PVLine配列
  /// </summary>
  [Serializable]
  [XmlRoot("List_PVLine")]
  public class List_PVLine : List<PVLine>
  {
    /// <summary>
    /// データをファイルに出力
    /// </summary>
    /// <param name="file_path"></param>
    public void SaveToXMLFile(string file_path)
    {
      // Overwrites the file; each PVLine is written with its own serialized properties.
      using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file_path, false, System.Text.Encoding.GetEncoding("utf-8")))
      {
        var serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
        serializer.Serialize(sw, this);
      }
    }

    public static List_PVLine LoadFromXMLFile(string file_path)
    {
      List_PVLine ret;

      // 操作が完了すると、usingブロックの最後でリーダーが閉じられます。
      using (System.IO.StreamReader sr = new System.IO.StreamReader(file_path, System.Text.Encoding.GetEncoding("utf-8")))
      {
        var serializer = new XmlSerializer(typeof(List_PVLine));
        // Exceptions from a missing file or bad XML reach the caller.
        ret = (List_PVLine)serializer.Deserialize(sr);
      }

      return ret;
    }
  }
}
