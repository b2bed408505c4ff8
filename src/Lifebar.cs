/*
 * Health bar drawn as a GUITexture that follows its owner's root on screen and shrinks and fades
 * as health falls.
 */
using UnityEngine;
public class Lifebar : MonoBehaviour {
	
	public Color fullHealthColor, zeroHealthColor;
	public Vector3 offset;
	
	private float maxWidth;
	private Camera cam;
	
	void Start() {
		// The starting x scale is taken as the full-health width.
		maxWidth = transform.localScale.x;
		guiTexture.color = fullHealthColor;
		cam = GameObject.Find("Main Camera").camera;
	}
	
	void LateUpdate() {
		Vector3 position = cam.WorldToViewportPoint(transform.root.position);
		// Viewport coordinates are used directly because GUITexture positions are in viewport
		// space.
		position +=  offset;
		transform.position = position; 
	}
	
	void UpdateHealth(float fraction) {
		// A fraction of 0.5 gives half the width and a colour halfway between the two ends.
		transform.localScale = new Vector3(maxWidth * fraction, transform.localScale.y, 0);
		guiTexture.color = Color.Lerp(zeroHealthColor, fullHealthColor, fraction);
	}
	
	//Pop-up with damage
	void ShowDamage(int hitpointDiff){
		guiText.text = hitpointDiff.ToString();
		animation.Play();
	}
}
