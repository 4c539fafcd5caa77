// Stand-in for the Facebook SDK's example scene bases (Facebook.Unity.Example): ConsoleBase, MenuBase,
// LogView and Constants, which the example menus derive from and call. No GUI is drawn: a button reads
// as pressed once after the host has put its label in MenuBase.ButtonsPressed, and the log goes to the
// console.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        protected string Status { get; set; }
    }

    public abstract class MenuBase : ConsoleBase
    {
        /// <summary>Labels of the buttons the host presses; a press is taken by the next OnGUI that draws that button.</summary>
        public static HashSet<string> ButtonsPressed { get; } = new HashSet<string>();

        protected abstract void GetGui();

        protected void OnGUI()
        {
            this.GetGui();
        }

        protected bool Button(string label)
        {
            return ButtonsPressed.Remove(label);
        }

        protected void HandleResult(IResult result)
        {
            LogView.AddLog(result.RawResult);
        }
    }

    public class LogView : ConsoleBase
    {
        public static void AddLog(string log)
        {
            Debug.Log(log);
        }
    }

    public static class Constants
    {
        // The stand-in runs as a desktop player.
        public static bool IsMobile { get { return false; } }
    }
}
