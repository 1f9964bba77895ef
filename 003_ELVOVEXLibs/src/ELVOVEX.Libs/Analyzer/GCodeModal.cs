/*
 * Exception types for G-code analysis errors. An abstract base keeps the G-code line index where
 * the error arose. One subtype covers parse failures. The other covers soft-limit overruns and
 * also keeps the axis index, the offending value and both limits.
 */
using System;

namespace ELVOVEX.Libs;

/// <summary>ESim GCode 解析エラーの基底型</summary>
public abstract class ESimGCodeError : System.Exception
{
    public int GLineIndex { get; }
    protected ESimGCodeError(int gLineIndex, string message) : base(message) => GLineIndex = gLineIndex;
}

/// <summary>構文解析エラー（未対応コード・複数コード・値なしなど）</summary>
public class ESimParseError : ESimGCodeError
{
    public ESimParseError(int gLineIndex, string message) : base(gLineIndex, message) { }
}

/// <summary>ソフトリミット超過エラー</summary>
public class ESimLimitOver : ESimGCodeError
{
    public int AxisIndex { get; }
    public double AxisValue { get; }
    public double LimitPlusValue { get; }
    public double LimitMinusValue { get; }
    /// <summary>
    /// The minus limit comes before the plus limit. For example, axis 2 at 150 with limits -10 and
    /// 100 gives the message text 軸[2]=150.000, 範囲=[-10.000, 100.000].
    /// </summary>
    public ESimLimitOver(int axisIndex, double axisValue, double limitMinus, double limitPlus, int gLineIndex)
        : base(gLineIndex, $"ソフトリミット超過 (行{gLineIndex}): 軸[{axisIndex}]={axisValue:F3}, 範囲=[{limitMinus:F3}, {limitPlus:F3}]")
    {
        AxisIndex = axisIndex;
        AxisValue = axisValue;
        LimitPlusValue = limitPlus;
        LimitMinusValue = limitMinus;
    }
}
