// Stand-in for UnityEngine.UI's Text, which in Unity is a MonoBehaviour; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
