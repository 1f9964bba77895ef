/*
 * Loads the CAM output machine into the simulation panel and links it. It then runs an option loop
 * that switches animation on or off and collects picked objects into a named block. On entry the
 * panel's animation flag is copied into aniEnable and held off on the panel. When the loop ends,
 * the possibly changed value is written back. Views are redrawn however the command exits.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa
{
    public class CmdMachineSim : Command
    {
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command, or
        /// null before any is built.
        /// </summary>
        static CmdMachineSim _instance;
        Dictionary<Guid, ColorState> OrgColorDict = new Dictionary<Guid, ColorState>();

        /// <summary>
        /// Working copy of the animation setting while the loop runs. MachineAnimation changes only
        /// this field.
        /// </summary>
        bool aniEnable = false;

        public CmdMachineSim()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static CmdMachineSim Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "ElvovexMachineSim"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var plugIn = IxneRaPlugin.Instance;
            var panel = plugIn.EnsureGSimPanel();

            // A missing panel or a failed machine link ends the command with Failure before the
            // animation flag is touched.
            if (panel == null)
                return Result.Failure;

            panel.ApplyOutputMachine(plugIn.CamOutputData.Machine);
            if (!panel.LinkMachine())
            {
                return Result.Failure;
            }

            var cmdResult = Result.Success;

            /// 模擬へ入る
            try
            {
                aniEnable = panel.SimAnimationEnable;
                // The panel's flag stays off for the whole loop, and On and Off only update
                // aniEnable.
                panel.SimAnimationEnable = false;
                while (true)
                {
                    using (var cmd = new GetOption())
                    {
                        string animationState = (aniEnable) ? "ON" : "OFF";
                        cmd.SetCommandPrompt("Animation: " + animationState + " (Press Enter to exit)");
                        cmd.AddOption("On");
                        cmd.AddOption("Off");
                        cmd.AddOption("SelectObjects");
                        GetResult res = cmd.Get();
                        // Any result other than an option, including Enter or a cancel, ends the
                        // loop with Success.
                        if (res != GetResult.Option)
                        {
                            RhUtils.DebugStr("Command ended.");
                            cmdResult = Result.Success;
                            break;
                        }

                        CommandLineOption cl = cmd.Option();
                        // An option result without an option object ends the loop with Cancel.
                        if (cl == null)
                        {
                            RhUtils.DebugStr("Command Canceled.");
                            cmdResult = Result.Cancel;
                            break;
                        }

                        // Matches on the option's English name, so these strings must equal the
                        // ones passed to AddOption above.
                        switch (cl.EnglishName)
                        {
                            case "On":
                                MachineAnimation(true);
                                break;
                            case "Off":
                                MachineAnimation(false);
                                break;
                            case "SelectObjects":

                                AddObjectsToBlock(doc);
                                break;
                        }
                        continue;
                    }
                }
                // Writes the loop's choice back to the panel. For example, entering with animation
                // ON and picking Off leaves the panel OFF.
                panel.SimAnimationEnable = aniEnable;
                return cmdResult;
            }
            finally
            {
                doc.Views.Redraw();
            }
        }

        /// <summary>
        /// Returns the typed text only for a String result. Any other result gives null, which the
        /// caller rejects like an empty name.
        /// </summary>
        private string InputBlockName()
        {
            var cmd = new GetString();
            cmd.SetCommandPrompt("Input block name.");
            var selRes = cmd.Get();
            if (selRes == GetResult.String)
            {
                return cmd.StringResult();
            }
            else if (selRes == GetResult.Nothing)
            {
                return null;
            }
            return null;
        }

        private bool AddObjectsToBlock(RhinoDoc doc)
        {
            string blockname = InputBlockName();
            if (string.IsNullOrEmpty(blockname))
            {
                RhUtils.Error("Block name is empty.");
                return false;
            }

            var objGet = new GetObject();
            objGet.SetCommandPrompt($"Add objects for (Block={blockname}) (Press Enter when done)");
            objGet.EnablePreSelect(false, true);
            objGet.GeometryFilter = ObjectType.AnyObject;
            objGet.DeselectAllBeforePostSelect = false;

            // Requires at least one object and sets no upper limit. Any result other than an
            // object returns false before the block utility is called.
            var objGetRes = objGet.GetMultiple(1, 0);
            if (objGetRes != GetResult.Object)
                return false;

            ElvovexUtilsBlock.AddObjectsToBlock(doc, blockname, objGet.Objects());

            return true;
        }

        private void MachineAnimation(bool v)
        {
            // Repeats are ignored, so choosing On while it is already on logs nothing.
            if (v != aniEnable)
            {
                aniEnable = v;
                RhUtils.DebugStr("Animation =" + aniEnable.ToString());
            }
        }

        /// <summary>
        /// Pairs an object's display color with the color source setting.
        /// </summary>
        public struct ColorState
        {
            public System.Drawing.Color objColor;
            public Rhino.DocObjects.ObjectColorSource objColorSource;
        }
    }
}
