/*
 * Controls a squire's look: the armor texture on the Body renderer, which weapon meshes show,
 * Cleric particles, and a two-second change of scale. Enlarge and Shrink record the start and
 * target scales and set grow. Update then interpolates from startGrow until the fraction reaches
 * 1.
 */
using UnityEngine;

public class LemmingVisual : MonoBehaviour {
	/// <summary>
	/// True while a scale change started by Enlarge or Shrink is still running.
	/// </summary>
	private bool grow = false;
	private float startGrow;
	private float finishGrow;
	private float frac;
	
	public Texture2D armorDefault;
	public Texture2D armorBronze;
	public Texture2D armorSilver;
	public Texture2D armorGold;

	 private Vector3 startSize;
	 private Vector3 targetSize;
	
	 private Vector3 lifebarSize;
	 private Vector3 lifebarSize2;
	 
	 private Vector3 lifebarPos;
	 private Vector3 lifebarPos2;

	void Start () {
		foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
		{
			if (rend.gameObject.name.Equals("Body"))
			{
				rend.material.mainTexture = armorDefault;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
        if (grow)
		{
			
			// Dividing by 2 makes the change last two seconds; e.g. one second in, frac is 0.5 and
			// the scale is halfway.
			frac = (Time.time - startGrow) / 2;
			Grow();
			if (frac >= 1)
			{
				grow = false;
			}
		} 
	}
	
	public void SetParticles(bool set)
	{
		transform.FindChild("Body").particleSystem.enableEmission = set;
	}
	
	public void Grow()
	{
		// The Lifebar child scales opposite to the body, so it ends at the world size it started
		// with.
		this.transform.localScale = Vector3.Lerp(this.startSize, this.targetSize, this.frac);
		transform.FindChild("Lifebar").localScale = Vector3.Lerp (lifebarSize, lifebarSize2, frac);
	}
	
	public void SetWeapon(int i) {
        // All renderers are shown first, and then the ones that don't belong to the chosen level
        // are hidden; level 0 or any unlisted value leaves all of them visible.
        foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
		{
			rend.enabled = true;
		}
		switch(i) {
		case 1:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Morningstar")) {
				rend.enabled = false;
				}
				if (rend.gameObject.name.Equals("Griff") || rend.gameObject.name.Equals("Laser")) {
				rend.enabled = false;
				}
			}
			break;
		case 2:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Knife")) {
				rend.enabled = false;
				}
				if (rend.gameObject.name.Equals("Griff") || rend.gameObject.name.Equals("Laser")) {
				rend.enabled = false;
				}
			}
			break;
		case 3:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Morningstar")) {
				rend.enabled = false;
				}
				if (rend.gameObject.name.Equals("Knife")) {
				rend.enabled = false;
				}
			}
			// Level 3 also turns on the first Light found under this object.
			Light lightRd = gameObject.GetComponentsInChildren<Light>()[0];
			lightRd.light.enabled = true;
			break;
		}
	}
	
	public void SetResistance(int i) {
		// Level 0 keeps the current texture; the default texture is applied only in Start.
		switch(i) {
		case 1:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Body"))
				{
					rend.material.mainTexture = armorBronze;
				}
			}
			break;
		case 2:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Body"))
				{
					rend.material.mainTexture = armorSilver;
				}
			}
			break;
		
		case 3:
			foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
			{
				if (rend.gameObject.name.Equals("Body"))
				{
					rend.material.mainTexture = armorGold;
				}
			}
			break;
	
		}
	}
	
	public void Enlarge()
	{
		grow = true;
		startGrow = Time.time;
		finishGrow = Time.time + 2.0f;
		this.startSize = this.transform.localScale;
        // Enlarge doubles the body and halves the lifebar, and Shrink does the reverse.
        this.targetSize = this.transform.localScale * 2;
		lifebarSize = transform.FindChild("Lifebar").localScale;
		lifebarSize2 = transform.FindChild("Lifebar").localScale * 0.5f;
	}
	
	public void Shrink()
	{
		grow = true;
		startGrow = Time.time;
		finishGrow = Time.time + 2.0f;
		this.startSize = this.transform.localScale;
        this.targetSize = this.transform.localScale * 0.5f;
		lifebarSize = transform.FindChild("Lifebar").localScale;
		lifebarSize2 = transform.FindChild("Lifebar").localScale * 2.0f;
	}
	
	
}
