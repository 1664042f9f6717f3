using UnityEngine;

namespace Pathfinding {
	/** Helper to lookup references in scenes.
	 * Level designers might alter objects, replacing them with other objects.
	 * This script makes sure that references are untouched.
	 * This script uses a unique ID in the form of a GUID
	 * \see http://en.wikipedia.org/wiki/Globally_unique_identifier
	 */
	[ExecuteInEditMode]
	public class UnityReferenceHelper : MonoBehaviour {
		[UnityEngine.SerializeField]
		[UnityEngine.HideInInspector]
		private string guid;

		public string GetGUID() {
			return guid;
		}

		public void Awake () {
			Reset ();
		}

		/// <summary>
		/// Unity also invokes Reset when the component is added or reset in the editor, so an ID
		/// exists before play mode as well.
		/// </summary>
		public void Reset () {
			// A helper without an ID gets one. One that has an ID keeps it unless another helper
			// in the scene shares it, as a duplicated object would, since the serialized field is
			// copied.
			if (guid == null || guid == System.String.Empty) {
				guid = Pathfinding.Util.Guid.NewGuid().ToString ();
				Debug.Log ("Created new GUID - "+guid);
			} else {
				UnityReferenceHelper[] helpers = FindObjectsOfType(typeof(UnityReferenceHelper)) as UnityReferenceHelper[];
				foreach (UnityReferenceHelper helper in helpers) {
					if (helper != this && guid == helper.guid) {
						guid = Pathfinding.Util.Guid.NewGuid().ToString ();
						Debug.Log ("Created new GUID - "+guid);
						break;
					}
				}
			}
		}
	}
}
