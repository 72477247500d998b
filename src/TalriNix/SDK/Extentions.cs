/*
 * GameObject extension methods that switch an object or a named descendant on and off, and find a
 * descendant by name. The child lookups also search inactive objects and act on the first match in
 * GetComponentsInChildren order, which includes the object itself. When no name matches, they do
 * nothing or return null.
 */
using UnityEngine;

namespace TalriNix.SDK
{
	public static class Extentions
	{
        public static void activate(this GameObject go)
	    {
			go.SetActive(true);
		}
		
		public static void deactivate(this GameObject go)
	    {
			go.SetActive(false);
		}

        public static void activateChild(this GameObject go, string child_name)
	    {
			Transform[] children = go.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; ++i) {
				if (child_name == children[i].name) {
					children[i].gameObject.SetActive(true);
					break;
				}
			}
		}
        
		public static void deactivateChild(this GameObject go, string child_name)
	    {
			Transform[] children = go.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; ++i) {
				if (child_name == children[i].name) {
					children[i].gameObject.SetActive(false);
					break;
				}
			}
		}
		
		public static GameObject getChild(this GameObject go, string child_name)
	    {
			Transform[] children = go.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; ++i) {
				if (child_name == children[i].name) {
					return children[i].gameObject;
				}
			}
			return null;
		}
	}
}
