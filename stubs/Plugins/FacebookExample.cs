// Stand-in for the Facebook SDK's example scene bases (Facebook.Unity.Example): ConsoleBase, MenuBase,
// LogView and Constants, which the example menus derive from and call. No GUI is drawn: every button
// reads as not pressed, and the log goes to the console.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        protected string Status { get; set; }
    }

    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected void OnGUI()
        {
            this.GetGui();
        }

        protected bool Button(string label)
        {
            return false;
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
