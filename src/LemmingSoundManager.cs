/*
 * Maps each child's AudioSource by the child's name, then plays the one named in a PlaySound
 * message, such as the ones LemmingController broadcasts.
 */
using UnityEngine;
using System.Collections.Generic;

public class LemmingSoundManager : MonoBehaviour
{
	Dictionary<string, AudioSource> sounds;
	
	private void Awake()
	{
		sounds = new Dictionary<string, AudioSource>(transform.childCount);
		foreach(Transform child in transform)
		{
			AudioSource source =  child.GetComponent<AudioSource>();
			if(null == source)
			{
				continue;
			}
			
			// Two children with the same name make Add throw.
			sounds.Add(child.name, source);
		}
	}
	
	private void PlaySound(string soundName)
	{
		if(!sounds.ContainsKey(soundName))
		{
			Debug.LogError("Specified sound not available: "+soundName);
			return;
		}
	
		sounds[soundName].Play();
	}
}
