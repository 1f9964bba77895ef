/*
 * Holds the current modal G-code state as public mutable fields and renders the active modes as
 * grouped text. GetActiveModals adds an entry for a group only when its field holds a recognized
 * value. It looks up the work-coordinate code in an optional WorkOffsetTable. ToModalString joins
 * the entry texts with spaces. Clone gives an independent snapshot.
 */
namespace ELVOVEX.Libs
{
    /// <summary>
    /// モーダル状態
    /// </summary>
    public class GCodeModal
    {
        /// <summary>
        /// A value of -1 means unset. Only 0 to 3 are rendered, padded to two digits, so 1 becomes
        /// G01.
        /// </summary>
        public int MoveMode = -1; //送り軸移動G00/G01
        public int PlaneMode = 17; //面選択G17/G18/G19
        public int CoordMode = 90; //90:絶対座標指定 or 91:増分座標指定
        public int ToolLengthComp = -1; //工具長補正G43 H_/G44 H_/G49
        public int ToolRadiusComp = -1; //工具径補正G41 D_/G42 D_/G40
        public int WorkCoordSystem = -1; //ワークオフセット座標系G54～G59
        public int SpindleMode = -1;           // M3/M4/M5
        public double SpinSpeed = 0.0;           // S値
        public int TCode = -1;   //-1:初期状態
        public int HCode = -1;  //-1:初期状態
        public int DCode = -1;  //-1:初期状態
        public double Feed = 0.0;  //F値

        /// <summary>
        /// Every field is an int or a double, so the memberwise copy shares no state with the
        /// original.
        /// </summary>
        public GCodeModal Clone() => (GCodeModal)MemberwiseClone();

        /// <summary>
        /// 有効モーダル群をグループ付きで返す。
        /// </summary>
        public System.Collections.Generic.List<(ModalGroup group, string text)> GetActiveModals(WorkOffsetTable table = null)
        {
            var result = new System.Collections.Generic.List<(ModalGroup, string)>();

            if (MoveMode >= 0 && MoveMode <= 3) result.Add((ModalGroup.Motion, $"G{MoveMode:00}"));
            if (PlaneMode >= 17 && PlaneMode <= 19) result.Add((ModalGroup.Plane, $"G{PlaneMode}"));
            if (CoordMode == 90 || CoordMode == 91) result.Add((ModalGroup.Distance, $"G{CoordMode}"));
            // The value 0 maps to G53. Positive values need a table entry with an OffsetCode.
            // Without a table or a matching entry, nothing is emitted for this group.
            if (WorkCoordSystem == 0) result.Add((ModalGroup.WorkCoordSystem, "G53"));
            else if (WorkCoordSystem > 0)
            {
                var offset = table?.GetOffsetSystem(WorkCoordSystem)?.OffsetCode;
                if (!string.IsNullOrEmpty(offset)) result.Add((ModalGroup.WorkCoordSystem, offset));
            }
            // Compensation is shown only with an H or D number above 0, so 43 with HCode 0 emits
            // nothing. The value 0 renders as cancel (G49 or G40), and -1 renders nothing.
            if ((ToolLengthComp == 43 || ToolLengthComp == 44) && HCode > 0) result.Add((ModalGroup.ToolLengthComp, $"G{ToolLengthComp}H{HCode}"));
            else if (ToolLengthComp == 0) result.Add((ModalGroup.ToolLengthComp, "G49"));
            if ((ToolRadiusComp == 41 || ToolRadiusComp == 42) && DCode > 0) result.Add((ModalGroup.ToolRadiusComp, $"G{ToolRadiusComp}D{DCode}"));
            else if (ToolRadiusComp == 0) result.Add((ModalGroup.ToolRadiusComp, "G40"));
            if (SpindleMode >= 3 && SpindleMode <= 5) result.Add((ModalGroup.Spindle, $"M{SpindleMode:00}"));
            // Zero values are omitted, and up to three decimals are kept, so 1200.5 gives S1200.5.
            if (SpinSpeed > 0.0) result.Add((ModalGroup.SpindleSpeed, $"S{SpinSpeed:0.###}"));
            // Unlike H and D, tool number 0 is emitted, as T0.
            if (TCode >= 0) result.Add((ModalGroup.ToolNumber, $"T{TCode}"));
            if (Feed > 0.0) result.Add((ModalGroup.Feed, $"F{Feed:0.###}"));

            // Entries follow the fixed group order above. With MoveMode 1 and all other fields at
            // their defaults, the result is G01, G17, G90, which ToModalString joins into "G01 G17
            // G90".
            return result;
        }

        /// <summary>
        /// GetActiveModals の純テキスト版。
        /// </summary>
        public string ToModalString(WorkOffsetTable table = null)
            => string.Join(" ", GetActiveModals(table).ConvertAll(m => m.text));
    }
}
