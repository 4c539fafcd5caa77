/*
 * Logs a sample Facebook app event from a button, sets the status text, and adds a log line
 * pointing to this app's analytics page.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                string logEventName = "fb_mobile_achievement_unlocked";
                // No value to sum is sent, so only the event name and its description parameter
                // are logged.
                float? valueToSum = null;
                var parameters = new Dictionary<string, object> 
                { {"fb_description", "Clicked 'Log AppEvent' button" } };
                FB.LogAppEvent(logEventName, valueToSum, parameters);
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
            }
        }
    }
}
