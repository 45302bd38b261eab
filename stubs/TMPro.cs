// Stand-in of TextMeshPro's UI text, not TextMeshPro: it only holds the text.
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.Component
{
    public string text;
}
