/*
 * Base for lists of named items stored as XML. It holds Items and the current item, which is saved
 * as both an index and a name. After a load, the current item is resolved lazily: the first access
 * through GetCurrentItem looks up the loaded name, then falls back to the loaded index.
 * SetCurrentItem and Remove resolve first, so a pending loaded value can never override them
 * later. Saving writes the runtime list type; loading falls back to a single default item when the
 * file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

/// <summary>
/// 名前付きデータ（機械・工具・パス）のリストの共通部：Items、現在アイテム、XML 保存・読込。
/// 現在アイテムは CurrentItemIndex / CurrentItemName として XML に保存し、読込後（プロパティ代入順が不定）は
/// 参照した時点で名前 → 番号の順に解決する（MachineData2List / PathData2List と同じ）。
/// </summary>
public abstract class NamedDataList<T> where T : class
{
    public List<T> Items { get; set; } = new List<T>();

    [XmlIgnore]
    public T? CurrentItem { get => GetCurrentItem(); set => SetCurrentItem(value); }

    public int CurrentItemIndex
    {
        get { var c = GetCurrentItem(); return c == null ? -1 : Items.IndexOf(c); }
        // Only records the value; it is matched against Items on the next read, once the
        // deserializer has filled Items.
        set { _loadedIndex = value; _currentResolved = false; }
    }

    public string CurrentItemName
    {
        get { var c = GetCurrentItem(); return c == null ? "" : NameOf(c) ?? ""; }
        // A non-empty name set here takes precedence over any index at resolution.
        set { _loadedName = value ?? ""; _currentResolved = false; }
    }

    /// <summary>SetCurrentItem で現在アイテムが変わったとき（新しいインデックス、無ければ -1）。</summary>
    public event EventHandler<int>? CurrentItemChanged;

    private T? _currentItem;
    private bool _currentResolved = true;
    private int _loadedIndex = -1;
    private string _loadedName = "";

    protected abstract string NameOf(T item);

    private void EnsureCurrentResolved()
    {
        if (_currentResolved) return;
        _currentResolved = true;
        // Example: name "A" not found, index 1, three items → Items[1]; an empty name with index
        // -1 → null.
        _currentItem = (!string.IsNullOrEmpty(_loadedName) ? GetDataByName(_loadedName) : null)
            ?? (_loadedIndex >= 0 && _loadedIndex < Items.Count ? Items[_loadedIndex] : null);
    }

    public T? GetCurrentItem()
    {
        EnsureCurrentResolved();
        return _currentItem;
    }

    public void SetCurrentItem(T? item)
    {
        // Reading first settles any pending loaded selection so it cannot replace this one later.
        // The event fires only when the reference actually changes, with -1 for null or for an
        // item not in Items.
        bool changed = !ReferenceEquals(GetCurrentItem(), item);
        _currentItem = item;
        if (changed) CurrentItemChanged?.Invoke(this, item == null ? -1 : Items.IndexOf(item));
    }

    /// <summary>リストから削除する。現在アイテムなら現在アイテムを null にする。</summary>
    public void Remove(T item)
    {
        // Resolves first so that the comparison uses the real current item.
        EnsureCurrentResolved();
        if (ReferenceEquals(_currentItem, item)) _currentItem = null;
        Items.Remove(item);
    }

    /// <summary>
    /// Compares names with ==, so the first exact match wins when names repeat.
    /// </summary>
    public T? GetDataByName(string name) => Items.FirstOrDefault(i => NameOf(i) == name);

    public void Save(string fileName)
    {
        try
        {
            var xs = new XmlSerializer(GetType());
            // FileMode.Create truncates an existing file; the writer uses UTF-8 without a
            // byte-order mark.
            using var fs = new FileStream(fileName, FileMode.Create);
            using var w = XmlWriter.Create(fs, XmlHelper.EntitizeXmlSettings(new UTF8Encoding(false)));
            xs.Serialize(w, this);
        }
        catch (Exception ex)
        {
            // Logs the failure and rethrows, so callers still see the exception.
            Log.Error(ex, "{List}.Save 失敗 file={File}", GetType().Name, fileName);
            throw;
        }
    }

    /// <summary>
    /// XML から読む。ファイルが無ければ createDefault があればその 1 件だけのリスト（現在アイテム）を返し、
    /// 無ければ FileNotFoundException。
    /// </summary>
    protected static TList LoadFile<TList>(string fileName, Func<T>? createDefault = null)
        where TList : NamedDataList<T>, new()
    {
        if (!File.Exists(fileName))
        {
            if (createDefault == null)
                throw new FileNotFoundException($"{typeof(TList).Name}.Load: ファイルが見つかりません。file={fileName}", fileName);
            var list = new TList();
            list.Items.Add(createDefault());
            list.SetCurrentItem(list.Items[0]);
            return list;
        }
        var xs = new XmlSerializer(typeof(TList));
        using var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        // Malformed XML is not caught here; the deserializer's exception reaches the caller.
        return (TList)xs.Deserialize(fs)!;
    }
}
