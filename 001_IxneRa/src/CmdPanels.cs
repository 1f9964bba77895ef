/*
 * Runs a command-line loop that shows or hides the CAM and SIM panels, which are identified by
 * their panel IDs. RunCommand wraps each panel in a PanelInfo. PanelInfo reads visibility live
 * from Rhino's panel registry and opens or closes the panel on request. On each pass the loop
 * rebuilds the option prompt, prints both panels' states, and applies the chosen show-all,
 * hide-all or single toggle. Only a cancel ends the loop.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace IxneRa
{
    /// <summary>
    /// 2つのパネル（CAM と SIM）を表示／非表示に切り替えるコマンド。
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdPanels : Command
    {
        public override string EnglishName { get { return "ElvovexPanels"; } }

        /// <summary>
        /// Pairs a panel ID with its display name and keeps no visibility state of its own, so
        /// every query reflects the panel's current state, even after the user closes it by hand.
        /// </summary>
        private class PanelInfo
        {
            /// <summary>パネルの GUID</summary>
            public Guid Id;
            /// <summary>表示名（プロンプトに使う）</summary>
            public string Name;

            /// <summary>true で可視、false で非表示</summary>
            public bool Visible => Panels.IsPanelVisible(Id);

            public string VisibleStr()
            {
                return Visible ? "visible" : "hidden";
            }

            public string GetPanelStateStr()
            {
                // Produces, for example, "CAM Panel is currently hidden" for the status lines
                // printed on each pass.
                return Name + " is currently " + VisibleStr();
            }

            /// <summary>パネルを開く or 閉じる</summary>
            public void OpenPanel(bool b)
            {
                if (b)
                    Panels.OpenPanel(Id);
                else
                    Panels.ClosePanel(Id);
            }

            /// <summary>現在の状態を反転する</summary>
            public void TogglePanel()
            {
                // Reads Visible once and requests the opposite, so a hidden panel is opened and a
                // visible one is closed.
                OpenPanel(!Visible);
            }
        }

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            // 2つのパネル情報を用意
            var camPanel = new PanelInfo { Id = CAMPanel.PanelId, Name = "CAM Panel" };
            var simPanel = new PanelInfo { Id = SIMPanel.PanelId, Name = "SIM Panel" };

            while (true)
            {
                // オプション取得クラス
                var go = new GetOption();
                go.SetCommandPrompt("Select ElvovexPanels Visiblity (only ENTER or ESC to exit)");

                // グローバル操作用オプション
                int optionAllPanelShow = go.AddOption("Show_AllPanels");
                int optionAllPanelHide = go.AddOption("Hide_AllPanels");

                // 個別トグル用オプション
                int optionCamToggle = go.AddOption("Toggle_CAMPanel");
                int optionSimToggle = go.AddOption("Toggle_SIMPanel");

                // 現在の状態を表示
                RhinoApp.WriteLine(camPanel.GetPanelStateStr());
                RhinoApp.WriteLine(simPanel.GetPanelStateStr());

                var res = go.Get();
                // Cancel is the only result that returns from the command. Any other non-option
                // result reaches the continue below and prompts again.
                if (res == GetResult.Cancel)
                {
                    RhinoApp.WriteLine("ElvovexPanels Command Quit.");
                    return Rhino.Commands.Result.Cancel;
                }

                if (res == GetResult.NoResult ||
                    res != GetResult.Option)
                {
                    continue;
                }

                // どのオプションが選ばれたかを判定
                var cl = go.Option();
                if (cl == null)
                {
                    continue;
                }

                // Show-all and hide-all set both panels to a fixed state whatever their current
                // visibility, unlike the single-panel toggles below.
                if (cl.Index == optionAllPanelShow)
                {
                    // 両方を表示する
                    camPanel.OpenPanel(true);
                    simPanel.OpenPanel(true);
                    RhinoApp.WriteLine("All panels are now visible");
                }
                else if (cl.Index == optionAllPanelHide)
                {
                    // 両方を非表示にする
                    camPanel.OpenPanel(false);
                    simPanel.OpenPanel(false);
                    RhinoApp.WriteLine("All panels are now hidden");
                }
                else if (cl.Index == optionCamToggle)
                {
                    camPanel.TogglePanel();
                    RhinoApp.WriteLine(camPanel.GetPanelStateStr());
                }
                else if (cl.Index == optionSimToggle)
                {
                    simPanel.TogglePanel();
                    RhinoApp.WriteLine(simPanel.GetPanelStateStr());
                }

                // Pauses 50 ms before the next prompt is built.
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
