// Stand-in for the engine (UnityEngine): inspector attributes (no effect here).
namespace UnityEngine
{
	public class HideInInspector : System.Attribute { }
	public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
}
