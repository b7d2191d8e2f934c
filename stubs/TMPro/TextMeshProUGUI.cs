// Stand-in for the TextMesh Pro plug-in (namespace TMPro): src imports the namespace and uses nothing from it; its UI text holds its text.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text { get; set; } = "";
    }
}
