/*
 * Free overview camera for the match. Start places it at the blue spawn pose on a network client
 * and at the red one otherwise, and Update moves it every frame from keyboard, scroll and
 * middle-mouse input. Two corner marker objects bound the view: panning toward a side happens only
 * while that side's marker is still off screen, and moving back or scrolling out only while all
 * four are off screen. The final position is clamped inside the active terrain.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour {
	public GameObject borderMarkersTopRight;
	public GameObject borderMarkersBotLeft;
	
	public GameObject camSpawnRed;
	public GameObject camSpawnBlue;

	void Start () {
		Transform t = Network.isClient?camSpawnBlue.transform:camSpawnRed.transform;
		transform.position = t.position;
		transform.rotation = t.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Shift doubles the speed and holding the middle mouse doubles it again, giving up to 4
		// units per frame.
		int moveSpeed = 1;
		//check for modifier and change speed
		if (Input.GetKey(KeyCode.LeftShift)) {
			moveSpeed = 2;	
		}

		Vector3 displacement = Vector3.zero;
		
		if (Input.GetKey(KeyCode.Mouse2)) {
				// Cursor offset from the viewport centre, from -0.5 to 0.5 on each axis; a cursor
				// at x 0.8 gives 0.3, a pan to the right.
				float xCoord = camera.ScreenToViewportPoint(Input.mousePosition).x - 0.5f;
				float yCoord = camera.ScreenToViewportPoint(Input.mousePosition).y - 0.5f;			

				// A marker already inside the viewport range 0 to 1 means that edge is in view, so
				// movement toward it is cut to zero.
				if (camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).x >= 0f) {
					xCoord = Mathf.Max(0, xCoord);	
				}
				if (camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).x <= 1f) {
					xCoord = Mathf.Min(0, xCoord);
				}
				if (camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).y >= 0f) {
					yCoord = Mathf.Max(0, yCoord);
				}
				if (camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).y <= 1f) {
					yCoord = Mathf.Min(0, yCoord);
				}

				displacement += transform.right * xCoord;
				displacement += transform.up * yCoord;
				moveSpeed *= 2;
		}
		
		
		// Positive scroll moves forward at any time; negative scroll only counts while all four
		// marker tests show the edges off screen.
		if(Input.GetAxis("Mouse ScrollWheel") > 0 ||
			(camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).y > 1f 
			&& camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).x < 0f
			&& camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).y < 0f
			&& camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).x > 1f)) 
		{
			displacement += Input.GetAxis("Mouse ScrollWheel") * transform.forward;
		}
		
		if(Input.GetKey(KeyCode.W)) {

			if (camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).y > 1f) {
				displacement += transform.up;
			}
			
		}
		if(Input.GetKey(KeyCode.A)) {
				
			if (camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).x < 0f) {
				displacement -= transform.right;
			}
			
		}
		if(Input.GetKey(KeyCode.S)) {

			if (camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).y < 0f) {
				displacement -= transform.up;
			}
			
		}	
		if(Input.GetKey(KeyCode.D)) {

			if (camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).x > 1f) {
				displacement += transform.right;
			}
			
		}
		if(Input.GetKey(KeyCode.Q)) {
			displacement += transform.forward;
		}
		if(Input.GetKey(KeyCode.E)) {
			if(camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).y > 1f &&
				camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).x < 0f &&
					camera.WorldToViewportPoint(borderMarkersBotLeft.transform.position).y < 0f 	&&
					camera.WorldToViewportPoint(borderMarkersTopRight.transform.position).x > 1f
				)
				{
					displacement -= transform.forward;
				}
		}
			
		// Normalizing keeps only the direction, so cursor distance from centre or the number of
		// keys held does not change the step length.
		displacement = displacement.normalized * moveSpeed;
		
		Vector3 tI = Terrain.activeTerrain.transform.position;
		Vector3 tS = Terrain.activeTerrain.terrainData.size;
	
		Vector3 newPosition = transform.position + displacement;
		// x and z stay 15 units inside the terrain edges, and height never drops below 10.
		transform.position = new Vector3( Mathf.Clamp(newPosition.x, tI.x+15, tI.x+ tS.x-15), Mathf.Max(newPosition.y,10), Mathf.Clamp(newPosition.z, tI.z+15, tI.z+ tS.z-15));
	}
}
