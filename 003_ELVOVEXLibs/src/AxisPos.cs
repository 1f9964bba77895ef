/*
 * Stores one machine position as parallel arrays of values, enable flags and ANY flags, indexed
 * like the axis-name array, plus Tag, Feed, DistAxis and Comment. A new AxisPos starts with NaN
 * values, everything disabled and Tag and Feed at -1. InitZero, SetEnablePos, ConvertFromString or
 * a copy then make axes usable. The copying, interpolation and distance helpers respect the enable
 * flags, and copies between positions require equal axis counts. RawCmdPos is a zero-axis position
 * that only carries a command string.
 */
using System;
using System.IO;
using System.Linq;


namespace ELVOVEX.Libs
{

  public class AxisPos : ICloneable
  {
    public double[] Pos;
    /// <summary>
    /// An axis with PosEnable false has no usable value. ToString prints it as N/A, and Distance
    /// and InnerPos skip it.
    /// </summary>
    public bool[] PosEnable;
    /// <summary>
    /// 軸に ANY が含まれているか
    /// </summary>
    public bool[] PosAny;
    /// <summary>
    /// Set once in the constructor; every array has this length.
    /// </summary>
    private int _axisCount;

    /// <summary>
    /// 現在の軸数
    /// </summary>
    public int AxisCount { get => _axisCount;}

    /// <summary>
    /// 軸名　X,Y,Z,A,B,C,U,V,W
    /// </summary>
    public string[] AxisName;


    /// <summary>
    /// Tag
    /// </summary>
    public int Tag;

    /// <summary>
    /// InitNaN sets Tag to -1 instead.
    /// </summary>
    public const int TAG_Normal = 0;

    //---AxisNormalize で設定
    /// <summary>
    /// 移動ベクトルの長さ
    /// </summary>
    public double DistAxis;

    /// <summary>
    /// 速度
    /// </summary>
    public int Feed;

    /// <summary>
    /// コメント
    /// </summary>
    public string Comment;


    /// <summary>
    /// 全軸の距離
    /// </summary>
    /// <param name="a1"></param>
    /// <param name="a2"></param>
    /// <returns></returns>
    public static double LinearDistanceAllAxis(AxisPos a1, AxisPos a2)
    {
      // Every axis counts, enabled or not, so a NaN value gives NaN, and rotary degrees add to
      // linear lengths as plain numbers. For example, (0,0,0) and (3,4,0) give 5.
      if (!(a1.AxisCount==a2.AxisCount))
        { 
          throw new Exception($"AxisPos.Distance() AxisCount must be equal ({a1.AxisCount}),({a2.AxisCount})");
        }

      double s = 0;
      
      for (int i = 0; i < a1.AxisCount; ++i)
            s += Math.Pow(a1.Pos[i] - a2.Pos[i], 2);

      return Math.Sqrt(s);
    }


    /// <summary>
    /// Only the first three slots are used, so both positions need at least three axes; enable
    /// flags are ignored.
    /// </summary>
    public static double LinearDistanceXYZ(AxisPos a1, AxisPos a2)
    {
      double s = 0;
      for (int i = 0; i < 3; ++i)//XYZ
        s += Math.Pow(a1.Pos[i] - a2.Pos[i], 2);

      return Math.Sqrt(s);
    }


    /// <summary>
    /// 10 mm/sec の割合で切削速度を補正して、最大値を超えないように丸める。
    /// </summary>
    /// <param name="adjustForRotary">default=true</param>
    /// <param name="maxFeed">default=8000</param>
    /// <returns></returns>
    public int CalcOutputFeed(bool adjustForRotary, int maxFeed )
    {
      var actualFeed = Feed;
      // Feed is scaled by DistAxis only when DistAxis is a positive number. For example, Feed 1000
      // with DistAxis 1.5 gives 1500, while DistAxis 10 gives 10000, which the default maxFeed
      // caps to 8000. A position fresh from InitNaN returns its Feed of -1.
      if (adjustForRotary && DistAxis > 0 && (!double.IsNaN(DistAxis)))
      {
        //10 mm/sec の割合で切削速度を補正する。
        actualFeed = (int)(DistAxis * Feed);
      }

      //最後に最大切削速度を超えないように丸める。
      return Math.Min(actualFeed, maxFeed);
    }

    /// <summary>
    /// 10 mm/sec の割合で切削速度を補正して、最大値を超えないように丸める。
    /// </summary>
    /// <returns></returns>
    public int CalcOutputFeed(  )
    {
      return CalcOutputFeed(true, 8000);
    }



    /// <summary>
    /// Names used by InitialAxis, in X Y Z A B C U V W order.
    /// </summary>
    static string[] StdAxisName = new string[] { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };

    public AxisPos(string[] axisName2)
      :this(axisName2.Length, axisName2)
    {
    }
    /// <summary>
    /// Only the first axisNum names are kept, and fewer names than axisNum throws. The position
    /// then starts in the InitNaN state, with Comment left null.
    /// </summary>
    public AxisPos(int axisNum, string[] axisName)
    {

      // 軸数をAxisName.Length以下にします。AxisName= XYZABCUVW
      if (axisName.Length < axisNum)
        throw new Exception("軸名の数が不足しています");

      _axisCount = axisNum;


      Pos = new double[_axisCount];
      PosEnable = new bool[_axisCount];
      PosAny = new bool[_axisCount];
      AxisName = new string[_axisCount];
      for (int i = 0; i < _axisCount; ++i)
      {
        AxisName[i] = axisName[i];
      }
      InitNaN();
    }

    /// <summary>
    /// コピーコンストラクタ
    /// </summary>
    /// <param name="a"></param>
    public AxisPos(AxisPos a)
      :this( a.AxisCount, a.AxisName) 
    {
      CopyFrom(a);
    }

    /// <summary>
    /// Takes the first axisCount standard names, so an axisCount above 9 fails in Array.Copy.
    /// Values start at zero and enabled; the leading pos entries then overwrite them, and extra
    /// entries are ignored.
    /// </summary>
    internal static AxisPos InitialAxis(int axisCount, double[] pos = null)
    {
      var ax = new String[axisCount];
      Array.Copy(StdAxisName, ax, axisCount);

      var res = new AxisPos(ax);
      res.InitZero();

      if (pos != null)
      {
        var count = Math.Min(pos.Length, axisCount);
        for (int i = 0; i < count; ++i)
        {
          res.Pos[i] = pos[i];
        }
      }
      return res;
    }

    /// <summary>
    /// 可変長引数。 NET450では、(object[])tuple_axises で呼び出す。
    /// </summary>
    /// <param name="tuple_axises"></param>
    /// <returns></returns>
    internal static AxisPos Create(params object[] tuple_axises)
    {
      // Each argument must be a boxed (string,double) or (string,int) tuple, otherwise it throws,
      // as it also does with no arguments. Values go straight into Pos, while PosEnable keeps the
      // constructor's false.
      var c = tuple_axises.Length;
      AxisPos res = null;

      if (c > 0)
      {
        string[] axisName = new string[c];
        double[] axisValue = new double[c];

        for (int i = 0; i < c; ++i)
        {
          var a = tuple_axises[i];

          if (a is (string, double))
          {
            var m = (ValueTuple<string, double>)a;
            axisName[i] = m.Item1;
            axisValue[i] = m.Item2;
          }
          else if (a is (string, int))
          {
            var m = (ValueTuple<string,int>)a;
            axisName[i] = m.Item1;
            axisValue[i] = (double)m.Item2;
          }
          else
          {
            throw new Exception("Invalid axises.");
          }
        }//for
        res = new AxisPos(c, axisName);

        for (int i = 0; i < c; ++i)
          res.Pos[i] = axisValue[i];


        return res;
      }
      else
        throw new Exception("No axises.");
    }

    /// <summary>
    /// 簡易コピー。
    /// </summary>
    /// <returns></returns>
    public AxisPos CreateCopy()
    {
      return (AxisPos)this.Clone();
    }

    /// <summary>
    /// 軸名の個数(XYZABC = 6)で決まる正確なコピーCloneAxisPosを生成して返す。
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // The copy gets its own arrays, so changing it leaves this instance alone.
      var apos = new AxisPos(this.AxisCount, this.AxisName);

      apos.CopyFrom(this);
      return apos;
    }




    /// <summary>
    /// 簡易コピー otherの軸座標を別の変数にコピーする。
    /// </summary>
    /// <param name="other"></param>
    public void CopyFrom(AxisPos other)
    {

      // A null source is a no-op, while a source with a different axis count throws
      // ArgumentException.
      if (other == null)
        return;


      if (!(this._axisCount== other.AxisCount))
      {
          throw new ArgumentException("軸数が異なります");
      }

      // 座標情報と軸名をコピー
      for (int i = 0; i < _axisCount; ++i)
      {
        Pos[i] = other.Pos[i];
      
        PosEnable[i] = other.PosEnable[i];
         
        PosAny[i] = other.PosAny[i];
        
        // Axis names are copied too, so the target takes on the source's naming.
        AxisName[i] = other.AxisName[i];
      }

      Tag = other.Tag;
      Comment = other.Comment;
      Feed = other.Feed;
      DistAxis = other.DistAxis;

    }


    /// <summary>
    /// Makes every axis an enabled, determined zero and resets Tag, Feed, DistAxis and Comment.
    /// </summary>
    public void InitZero()
    {
      for (int i = 0; i < _axisCount; ++i)
      {
        Pos[i] = 0.0;
        PosEnable[i] = true;
        PosAny[i] = false;
      }
      Tag = 0;
      Comment = "";
      Feed = 0;
      DistAxis = 0;
    }

    /// <summary>
    /// Leaves Comment and the axis names untouched.
    /// </summary>
    public void InitNaN()
    {
      for (int i = 0; i < _axisCount; ++i)
      {
        Pos[i] = Double.NaN;
        PosEnable[i] = false;
        PosAny[i] = false;
      }
      Tag = -1;
      Feed = -1;
      DistAxis = double.NaN;
    }


    public void SetEnablePos(int idx, double value)
    {
      Pos[idx] = value;
      PosEnable[idx] = true;
    }

    public override string ToString()
    {
      var lst_ss = new string[_axisCount];
      for (int i = 0; i < _axisCount; ++i)
      {
        var axname = AxisName[i];
        // Values are formatted by BaseUtils.StrF3; disabled axes print N/A, and ANY axes get an
        // ANY suffix.
        var ss = PosEnable[i] ? BaseUtils.StrF3(Pos[i]) : "N/A ";
        var any = PosAny[i] ? "ANY" : "";
        lst_ss[i] = $"{axname}:{ss}{any}";
      }
      
      
      var fedS = " F" + Feed.ToString();
      var distAxS = " DA" + BaseUtils.StrF3(DistAxis);
      var comSS = String.IsNullOrEmpty(Comment) ? "" : "(" + Comment + ")";

      // Only the axes and the comment appear in the returned text.
      return "AxisPos " + String.Join(",", lst_ss) + comSS;
    }

    public void ConvertFromString( string s)
    { 
      // Splits on commas only and parses each field with double.TryParse under the current
      // culture; only the first min(field count, axis count) axes change. For example, "1.5,,3"
      // enables X=1.5 and Z=3 and disables Y, whose old value stays in Pos.
      string[] values = s.Split(',');
      for (int i = 0; i < Math.Min(values.Length, _axisCount); i++)
      {
          double value;
          if (double.TryParse(values[i], out value))
          {
              // 正常に数値に変換できた場合
              Pos[i] = value;
              PosEnable[i] = true;
          }
          else
          {
              // 数値に変換できない場合（空またはNaNを含むなど）
              PosEnable[i] = false;
          }
      }      
    }

    internal void WriteTo(TextWriter sw)
    {
      var s = this.ToString();
      sw.WriteLine(s);
    }



    /// <summary>
    /// The source must have at least this many axes. Only axes enabled in the source are copied and
    /// enabled here; the rest keep their values.
    /// </summary>
    internal void CopyFrom_EnablePos(AxisPos aPos)
    {
      if (aPos.AxisCount<this.AxisCount)
        throw new IndexOutOfRangeException("複製するベクトルの要素が不足");

      for (int i=0;i<this.AxisCount;++i)
      {
        if ( aPos.PosEnable[i])
        {
          this.SetEnablePos( i,aPos.Pos[i]);
        }
      }
    }

    /// <summary>
    /// 値の内分点
    /// </summary>
    /// <param name="other"></param>
    /// <param name="t"></param>
    public void InnerPos(AxisPos other, double t)
    {
      // Moves this position in place toward other by t: t=0 keeps it, t=1 gives other, and 10
      // toward 20 with t=0.25 gives 12.5. Only axes enabled here change, and each of those must
      // also be enabled in other, or it throws.
      for (int i = 0; i < _axisCount; ++i)
      {
        if (PosEnable[i])
        {
          if (!other.PosEnable[i])
          {
            throw new Exception($"InnerPos Error  PosEnable[{i}]=false");
          }
          Pos[i] = Pos[i]*(1.0 - t) + other.Pos[i]*t;
        }
      }
    }

    /// <summary>
    /// Euclidean distance over the axes enabled in both positions; with none in common it returns
    /// 0.
    /// </summary>
    public double Distance(AxisPos other)
    {
      double d = 0;
      for (int i = 0; i < _axisCount; ++i)
      {
        if (PosEnable[i] && other.PosEnable[i] )
        {
          d += Math.Pow(Pos[i] - other.Pos[i], 2);
        }
      }

      return Math.Sqrt(d);

    }

  }// class AxisPos


  public class RawCmdPos : AxisPos
  {
    public string RawCmd { get; }

      /// <summary>
      /// Has zero axes, so its arrays are empty; a null command is stored as an empty string.
      /// </summary>
      public RawCmdPos(string rawCmd) : base(0, new string[] { })
      {
        RawCmd = rawCmd ?? "";
      }
  }
}//namespace
