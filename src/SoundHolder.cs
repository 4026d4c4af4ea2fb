/*
 * Serializable entry linking a SoundType to a resource folder and clip names.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SoundHolder
{
	public string Folder;

	public SoundType Type;

	public List<string> Sounds;
}
