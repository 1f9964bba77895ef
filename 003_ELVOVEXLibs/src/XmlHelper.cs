/*
 * Wraps XmlSerializer for files and strings. Each call builds a serializer for T and disposes its
 * reader or writer. On any exception it logs the type name through Serilog, plus the path for file
 * calls, then rethrows with the original stack.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// XML シリアライズ／デシリアライズのヘルパ。
    /// 失敗時は例外を含むログを吐いて再スローする。
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>改行を文字参照で書き出す設定（G コード等の複数行文字列を往復させる）。</summary>
        public static System.Xml.XmlWriterSettings EntitizeXmlSettings(System.Text.Encoding encoding)
            => new System.Xml.XmlWriterSettings { Encoding = encoding, Indent = true, NewLineHandling = System.Xml.NewLineHandling.Entitize };

        /// <summary>XML にシリアライズしてファイル書き出し。</summary>
        public static void SaveToXml<T>(string filePath, T data)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // StreamWriter creates or overwrites the file and writes UTF-8 by default.
                using (var writer = new StreamWriter(filePath))
                {
                    serializer.Serialize(writer, data);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "SaveToXml 失敗 type={Type} file={File}",
                    typeof(T).Name, filePath);
                // Using throw rather than throw ex keeps the original stack trace for callers.
                throw;
            }
        }

        /// <summary>XML ファイルを読み込んで指定型にデシリアライズ。</summary>
        public static T LoadFromXml<T>(string filePath)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // StreamReader uses a byte-order mark when present and otherwise assumes UTF-8.
                using (var reader = new StreamReader(filePath))
                {
                    // If the XML root does not match T, Deserialize throws
                    // InvalidOperationException, which is handled like any other failure.
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "LoadFromXml 失敗 type={Type} file={File}",
                    typeof(T).Name, filePath);
                throw;
            }
        }

        public static string SerializeToXmlString<T>(T data)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // The XML declaration produced here names utf-16, because that is the encoding
                // StringWriter reports.
                using (var sw = new StringWriter())
                {
                    serializer.Serialize(sw, data);
                    return sw.ToString();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "SerializeToXmlString 失敗 type={Type}", typeof(T).Name);
                throw;
            }
        }

        public static T DeserializeFromXmlString<T>(string xml)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // A null xml makes StringReader throw ArgumentNullException, which is logged and
                // rethrown like any other failure.
                using (var sr = new StringReader(xml))
                {
                    return (T)serializer.Deserialize(sr);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "DeserializeFromXmlString 失敗 type={Type}", typeof(T).Name);
                throw;
            }
        }
    }
}
