/*
 * Scales this object so that a mesh of coverMeshSize world units spans a given fraction of the GUI
 * camera's view. The scale is recomputed whenever the camera's aspect ratio changes.
 */
using UnityEngine;

using System;

public class ResizeOnScreenControlComponent : MonoBehaviour {	
	
	public Camera guiCamera;

	public Vector2 coverMeshSize = new Vector2(1,1);
	public Vector2 sizeInViewport = new Vector2(1,1);
	
	public float CurrentAspectRatio { get; protected set; }
	private IControl Control { get; set;}
	
	
	private void Awake() {
		if( guiCamera == null ) {
			throw new System.NullReferenceException( "guiCamera" );
		}
        
		this.Control = ObjectUtils.SafeGetComponent< ControlComponent >( this.gameObject );
		UpdateCover();
	}
	
	private void Update() {
		// An exact comparison is enough here, because the cached value is copied from this same
		// property.
		if( this.CurrentAspectRatio == this.guiCamera.aspect ) {
			return;
		}
		

		UpdateCover();
	}
	
	private void UpdateCover() {
		
				
		CurrentAspectRatio = this.guiCamera.aspect;
						
		Vector3 leftBottom = new Vector3(0,0,0);
		Vector3 rightTop = new Vector3(1,1,0);
		
		Vector3 worldLB = guiCamera.ViewportToWorldPoint(leftBottom);
		Vector3 worldRT = guiCamera.ViewportToWorldPoint(rightTop);
		
		float worldScreenWidth = worldRT.x - worldLB.x;		
		float worldScreenHeight = worldRT.y - worldLB.y;		
		
		// Example: a view 20 units wide, sizeInViewport.x of 0.5 and a mesh width of 2 give a
		// scale of 20 * 0.5 / 2 = 5.
		float scaleX = worldScreenWidth * sizeInViewport.x / this.coverMeshSize.x;
		float scaleY = worldScreenHeight * sizeInViewport.y / this.coverMeshSize.y;
		
		transform.localScale = new Vector3(scaleX,scaleY,1);
		
		
		
	}
}
