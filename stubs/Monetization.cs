// Stand-in for Unity Ads: there is no ad network here, so showing a placement writes
// "Ad shown: <placement>" to standard output. Nothing is paid or rewarded.
namespace UnityEngine.Monetization
{
    public static class Monetization
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) => initialized = true;

        /// <summary>Every placement is ready once the ads are initialized.</summary>
        public static bool IsReady(string placementId) => initialized;

        public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent { placementId = placementId };
    }

    public class PlacementContent
    {
        public string placementId { get; internal set; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public void Show() => System.Console.WriteLine("Ad shown: " + placementId);
    }
}
