// Stand-in for TextMesh Pro (TMPro): playerBuilder.RoomsAndChannels.cs imports it without using a type of it;
// one type keeps the namespace there.
namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Text { }
}
