/*
 * Loops the walk animation at four times speed on a menu model.
 */
using UnityEngine;

public class MainMenuSquire : MonoBehaviour
{
	void Start()
	{
		animation["Walk"].speed = 4.0f;
		animation.Play("Walk");
	}
}
