// Stand-in for TextMeshPro: a UI text whose string the scripts set.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; }
    }
}
