/*
 * Keeps an ordered list of PathData2 records plus a current selection, and saves or loads the
 * whole set as XML with XmlSerializer. The selection is not serialized as an object;
 * CurrentItemIndex and CurrentItemName are written instead. On load, their setters only record the
 * values and mark the selection unresolved. EnsureCurrentResolved, called by every getter of the
 * selection and by Remove, then picks the item by name first and falls back to the index, so the
 * result does not depend on the order in which the serializer sets properties. CurrentItem's
 * setter and SetCurrentItem mark the selection resolved, so any pending load values are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Serilog;
using ELVOVEX.Libs;

namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 加工条件リストのXML保存・読み込みクラス
/// </summary>
public class PathData2List
{
    /// <summary>
    /// 加工条件リストセットの本体
    /// </summary>
    public List<PathData2> Items { get; set; } = new List<PathData2>();

    /// <summary>
    /// 現在選択中の加工条件オブジェクト。
    /// CurrentItemIndex / CurrentItemName は Load 時に CurrentItem 参照を復元するために使う一時状態。
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public PathData2 CurrentItem
    {
        get
        {
            EnsureCurrentResolved();
            return _currentItem;
        }
        set => SetCurrentItem(value);
    }

    private PathData2 _currentItem;
    /// <summary>
    /// Starts true so that a list built in code never runs the name/index lookup until one of the
    /// load-time setters is used; -1 and an empty name below mean nothing was recorded.
    /// </summary>
    private bool _currentResolved = true;
    private int _loadedIndex = -1;
    private string _loadedName = "";

    /// <summary>
    /// 設定ファイルに含まれるCurrentItemの番号を返す
    /// </summary>
    public int CurrentItemIndex
    {
        get
        {
            EnsureCurrentResolved();
            if (_currentItem == null) return -1;
            // IndexOf also returns -1 when the selected item is no longer in Items, the same value
            // used for no selection.
            return Items.IndexOf(_currentItem);
        }
        set
        {
            // Only the pending index is stored and the lookup is deferred, so it does not matter
            // whether Items is filled before or after this setter runs.
            _loadedIndex = value;
            _currentResolved = false;
        }
    }

    /// <summary>
    /// 設定ファイルに含まれるCurrentItemの名称を返す
    /// </summary>
    public string CurrentItemName
    {
        get
        {
            EnsureCurrentResolved();
            return _currentItem?.Name ?? "";
        }
        set
        {
            // A null name is stored as empty, which EnsureCurrentResolved treats as no name and
            // skips.
            _loadedName = value ?? "";
            _currentResolved = false;
        }
    }

    private void EnsureCurrentResolved()
    {
        if (_currentResolved) return;
        // The flag is set before the lookup, so a lookup that finds nothing still counts as done
        // and is not retried on the next access.
        _currentResolved = true;
        if (!string.IsNullOrEmpty(_loadedName))
        {
            // Example: a loaded name "A" with index 2 selects the first item named A wherever it
            // sits; index 2 applies only when no item has that name, and an index outside
            // 0..Count-1 gives null.
            var byName = GetDataByName(_loadedName);
            if (byName != null)
            {
                _currentItem = byName;
                return;
            }
        }
        _currentItem = (_loadedIndex >= 0 && _loadedIndex < Items.Count) ? Items[_loadedIndex] : null;
    }

    /// <summary>
    /// 現在選択中の加工条件を返す。
    /// </summary>
    public PathData2 GetCurrentItem()
    {
        EnsureCurrentResolved();
        return _currentItem;
    }

    /// <summary>
    /// 現在選択中の加工条件を設定する（プロパティセッターと同じ状態更新）。
    /// </summary>
    public void SetCurrentItem(PathData2 item)
    {
        _currentItem = item;
        _currentResolved = true;
    }

    /// <summary>
    /// 指定の加工条件インスタンスを削除
    /// </summary>
    /// <param name="item">削除する加工条件</param>
    public void Remove(PathData2 item)
    {
        EnsureCurrentResolved();
        // Clearing the selection first keeps CurrentItem from pointing at a removed item;
        // List.Remove drops only the first matching entry and does nothing if the item is absent.
        if (_currentItem == item) _currentItem = null;
        Items.Remove(item);
    }

    /// <summary>
    /// 指定の名称の加工条件インスタンスを取得
    /// </summary>
    /// <param name="name">取得する加工条件の名称</param>
    /// <returns>指定された名称を持つ加工条件インスタンス</returns>
    public PathData2 GetDataByName(string name)
    {
        // With duplicate names, the first in list order wins; no match returns null.
        return Items.FirstOrDefault(i => i.Name == name);
    }

    /// <summary>
    /// 加工条件リストを指定のファイルに保存
    /// </summary>
    /// <param name="fileName">指定されたファイルのフルパス名</param>
    public void Save(string fileName)
    {
        try
        {
            var xs = new XmlSerializer(typeof(PathData2List));
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                // FileMode.Create truncates an existing file; the text is written as UTF-8 without
                // a byte-order mark, using the settings from XmlHelper.EntitizeXmlSettings.
                using (XmlWriter w = XmlWriter.Create(fs, XmlHelper.EntitizeXmlSettings(new UTF8Encoding(false))))
                {
                    // Serialization reads the CurrentItemIndex and CurrentItemName getters, which
                    // resolve any pending selection before its values are written.
                    xs.Serialize(w, this);
                }
            }
        }
        catch (Exception ex)
        {
            // The failure is logged with the file name and rethrown with throw;, so callers still
            // get the original exception and stack.
            Log.Error(ex, "PathData2List.Save 失敗 file={File}", fileName);
            throw;
        }
    }

    /// <summary>
    /// 加工条件リストを指定のファイルから読み込み
    /// </summary>
    /// <param name="fileName">指定されたファイルのフルパス名</param>
    public static PathData2List Load(string fileName)
    {
        // A missing file is reported with FileNotFoundException; unlike Save, other failures are
        // neither logged nor wrapped, and XmlSerializer reports malformed content as
        // InvalidOperationException.
        if (!File.Exists(fileName))
            throw new FileNotFoundException($"PathData2List.Load: ファイルが見つかりません。file={fileName}", fileName);
        var xs = new XmlSerializer(typeof(PathData2List));
        using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            // If the file carried CurrentItemIndex or CurrentItemName, the returned list still has
            // its selection unresolved, and the first access resolves it.
            return (PathData2List)xs.Deserialize(fs);
        }
    }
}
