// Stand-in for Unity's network lobby sample (Prototype.NetworkLobby): only a field type is used.
namespace Prototype.NetworkLobby
{
	public class LobbyManager : UnityEngine.MonoBehaviour { }
}
