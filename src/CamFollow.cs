/*
 * Chase camera for the squire selected in the Gui. Each fixed step it compares the Gui's
 * activeLemming with its own state. It turns the camera on when a squire is selected, off when
 * none is, and snaps to the new follow point when the selection changes. While following, it eases
 * toward that point and looks just above the squire.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour {
	public Gui guiScript;
	public Vector3 followDistance;
	public float dampingFactor;
	
	private enum FollowState {
		Following, Idle
	};
	private FollowState state = FollowState.Idle;
	
	/// <summary>
	/// followDistance is in the squire's local space, so the offset turns with it; with no squire
	/// it falls back to the world origin.
	/// </summary>
	private Vector3 targetPosition {
		get {
			if (currentActiveLemming == null) {
				return Vector3.zero;	
			}
			return currentActiveLemming.transform.TransformPoint(followDistance);
		}
	}	
	
	private GameObject currentActiveLemming;
	
	void FixedUpdate () {
		if (state == FollowState.Idle && guiScript.activeLemming != null) {
			state = FollowState.Following;
			OnStartFollowing();
		}
		if (state == FollowState.Following && guiScript.activeLemming == null) {
			state = FollowState.Idle;
			OnStopFollowing();
		}
		if (guiScript.activeLemming != currentActiveLemming) {
			currentActiveLemming = guiScript.activeLemming;
			OnUpdateLemming();
		}
    
        // Holding Escape hides the follow camera; releasing brings it back while a squire is followed.
        if (Input.GetKey(KeyCode.Escape)) {
            camera.enabled = false;
        }
        if (!Input.GetKey(KeyCode.Escape) && state == FollowState.Following) {
            camera.enabled = true;
        }
		
		if (state == FollowState.Following) {
			// Moves 1/dampingFactor of the remaining distance each step. A factor of 4 closes 25%
			// per step, and any factor between 0 and 1 snaps straight to the target.
			transform.position = Vector3.Lerp(transform.position, targetPosition, Mathf.Min(1, 1 / dampingFactor));
			transform.LookAt(currentActiveLemming.transform.position + Vector3.up * 2);
		}
	}
	
	//change target point if lemming changes
	private void OnStartFollowing() {
		this.OnUpdateLemming();
		camera.enabled = true;
	}
	
	private void OnStopFollowing() {
		camera.enabled = false;
	}
	
	private void OnUpdateLemming() {
		transform.position = targetPosition;
	}
}
