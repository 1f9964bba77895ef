/*
 * Builds fixed-size tables of simulation block names, one table per category, and collects the
 * entries that have been bound. BlockNameManager creates seven tables of ten entries each. Each
 * name is SimBlockName_Header plus a category suffix plus the index. Entries start with Guid.Empty
 * and index -1. Setting BlockGuid or BlockIndex on an entry marks it for the two Get methods,
 * which gather the marked entries across all tables in a fixed category order.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Serilog;
using System;
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    public class BlockNameGuidArray
    {
        // name[i] = BlockHeader + i
        public BlockNameGuid[] Items;
        /// <summary>
        /// Loops run up to Count, not Items.Length, so Count must not exceed the array size.
        /// </summary>
        public int Count;

        public string BlockHeader;

        public BlockNameGuidArray(int count, string blockName2)
        {
            Items = new BlockNameGuid[count];
            Count = count;

            // The header is read once here, so changing SimBlockName_Header later does not rename
            // existing tables. For example, "T" gives BlockHeader "ElvovexSim_T" and names
            // ElvovexSim_T0 to ElvovexSim_T9 for a count of 10.
            BlockHeader = BlockNameManager.SimBlockName_Header + blockName2;
            for (int i = 0; i < count; i++)
            {
                Items[i].BlockName = BlockHeader + i.ToString();
                // Guid.Empty and -1 are the unbound values that AddInstanceItem and
                // AddBlockExistItem test for.
                Items[i].BlockGuid = Guid.Empty;
                Items[i].BlockIndex = -1;
            }
        }
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append($"BlockNameGuidArray / Count={Count}" + Environment.NewLine);
            sb.Append("[index] (GUID) == (BLOCKNAME)" + Environment.NewLine);
            for(int i=0;i<Count;i++)
            {
                var item = Items[i];
                sb.Append($"[{i}] {item.BlockName} == {item.BlockGuid}" + Environment.NewLine);
            }
            return sb.ToString();
        }
        
        public BlockNameGuid Get(int index)
        {
            return Items[index];
        }

        /// <summary>
        /// Appends to bngs, without clearing it, every entry whose BlockIndex is not -1, in index
        /// order.
        /// </summary>
        public void AddBlockExistItem(List<BlockNameGuid> bngs)
        {
            for (int i = 0; i < Count; i++)
            {
                var item = Items[i];
                if (item.BlockIndex == -1) continue;
                bngs.Add(item);
            }
        }
        /// <summary>
        /// Works like AddBlockExistItem but selects entries whose BlockGuid is not empty,
        /// regardless of BlockIndex.
        /// </summary>
        public void AddInstanceItem(List<BlockNameGuid> bngs)
        {
            for (int i = 0; i < Count; i++)
            {
                var item = Items[i];
                if (item.BlockGuid == Guid.Empty) continue;
                bngs.Add(item);
            }
        }
    }
    public class BlockNameManager
    {
        public static string SimBlockName_Header = "ElvovexSim_";

        public BlockNameGuidArray Axis { get; set; }
        public BlockNameGuidArray Tool { get; set; }
        public BlockNameGuidArray Base { get; set; }
        public BlockNameGuidArray Work { get; set; }
        public BlockNameGuidArray Move { get; set; }
        public BlockNameGuidArray Atc { get; set; }
        public BlockNameGuidArray Apc { get; set; }


        /// <summary>
        /// All seven tables are created with ten entries, so valid indices for Get are 0 to 9.
        /// </summary>
        public BlockNameManager()
        {
            Axis = new BlockNameGuidArray(10, "AX");
            Tool = new BlockNameGuidArray(10, "T");
            Base = new BlockNameGuidArray(10, "BASE");
            Work = new BlockNameGuidArray(10, "WORK");
            Move = new BlockNameGuidArray(10, "MOVE");
            Atc = new BlockNameGuidArray(10, "ATC");
            Apc = new BlockNameGuidArray(10, "APC");
        }
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("BlockNameManager:" + Environment.NewLine);
            sb.Append("--- Axis --"+ Environment.NewLine);
            sb.Append(Axis.ToString());
            sb.Append("--- Tool --" + Environment.NewLine);
            sb.Append(Tool.ToString());
            sb.Append("--- Base --" + Environment.NewLine);
            sb.Append(Base.ToString());
            sb.Append("--- Work --" + Environment.NewLine);
            sb.Append(Work.ToString());
            sb.Append("--- Move --" + Environment.NewLine);
            sb.Append(Move.ToString());
            sb.Append("--- Atc --" + Environment.NewLine);
            sb.Append(Atc.ToString());
            sb.Append("--- Apc --" + Environment.NewLine);
            sb.Append(Apc.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Lists entries from Axis, Tool, Base, Work, Move, Atc and then Apc, each table in index
        /// order.
        /// </summary>
        public List<BlockNameGuid> GetAllExistBlocks()
        {
            var bngs = new List<BlockNameGuid>();
            Axis.AddBlockExistItem(bngs);
            Tool.AddBlockExistItem(bngs);
            Base.AddBlockExistItem(bngs);
            Work.AddBlockExistItem(bngs);
            Move.AddBlockExistItem(bngs);
            Atc.AddBlockExistItem(bngs);
            Apc.AddBlockExistItem(bngs);

            return bngs;
        }
        public List<BlockNameGuid> GetAllInstances()
        {
            var bngs = new List<BlockNameGuid>();
            Axis.AddInstanceItem(bngs);
            Tool.AddInstanceItem(bngs);
            Base.AddInstanceItem(bngs);
            Work.AddInstanceItem(bngs);
            Move.AddInstanceItem(bngs);
            Atc.AddInstanceItem(bngs);
            Apc.AddInstanceItem(bngs);

            return bngs;
        }
    }
}
