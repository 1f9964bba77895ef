/*
 * A List of AxisPos that carries a name given at construction; WriteTo prints a header with that
 * name and the count, then each entry prefixed by its index.
 */
using System.Collections.Generic;
using System.IO;



namespace ELVOVEX.Libs
{
  public class AxisPosList : List<AxisPos>
  {
    string _Name;
    public AxisPosList(string aName="")
    {
      _Name = aName;
    }

    public void WriteTo( TextWriter sw)
    { 
      sw.WriteLine($"AxisPosList Name={_Name}, Count={this.Count}");
      for (int i=0;i<this.Count;++i)
      {
        var m = this[i];
        sw.Write("[" + i.ToString() + "]:");
        m.WriteTo(sw);
      }
    }

  }
}
