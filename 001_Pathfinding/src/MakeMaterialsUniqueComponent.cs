/*
 * Gives this object's renderers their own material instances at Awake, so changes to those
 * materials do not reach other objects that use the originals. When destroyMaterialsWithObject is
 * set, the instances are destroyed together with the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class MakeMaterialsUniqueComponent : MonoBehaviour {
	#region Properties

	private List<Material> Materials { get; set; }

	#endregion

	#region Fields

	public bool doNotDuplicateMaterials;
	public bool recursive = true;
	public bool destroyMaterialsWithObject = true;
	#endregion

	#region UnityMethods

	private void Awake() {
		var renderers = new List<Renderer>();

		if (recursive) {
			renderers.AddRange(ObjectUtils.FindComponentsDown<Renderer>(transform));
		} else if (renderer != null) {
			renderers.Add(renderer);
		}

		// This mode makes one copy per distinct shared material. Renderers under this object that
		// shared a material still share its copy.
		if (doNotDuplicateMaterials) {
			var materialsDictionary = new Dictionary<Material, Material>();
			foreach (var r in renderers) {
				Material[] materials = r.sharedMaterials.Convert(mat => {
					Material newMat;
					if (!materialsDictionary.TryGetValue(mat, out newMat)) {
						newMat = new Material(mat);
						materialsDictionary.Add(mat, newMat);
					}
					return newMat;
				});

				r.sharedMaterials = materials;
			}
			Materials = new List<Material>(materialsDictionary.Values);
		} else {
			Materials = new List<Material>(renderers.Count);
			foreach (var r in renderers) {
				// Reading materials makes Unity create per-renderer copies, which are collected
				// here so they can be destroyed later.
				Materials.AddRange(r.materials);
			}
		} 
	}

	private void OnDestroy() {
		if (destroyMaterialsWithObject) {
			foreach (var mat in Materials) {
				Destroy(mat);
			}
		}
	}

	#endregion
}
