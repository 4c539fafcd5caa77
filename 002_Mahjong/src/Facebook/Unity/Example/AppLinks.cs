/*
 * Offers a button that fetches the app link and, on mobile only, a button that fetches the
 * deferred app link, both reported through HandleResult.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;

    internal class AppLinks : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Get App Link"))
            {
                FB.GetAppLink(this.HandleResult);
            }

            if (Constants.IsMobile && this.Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(this.HandleResult);
            }
        }
    }
}
