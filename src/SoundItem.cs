/*
 * A serializable pair of a name and an audio clip that can be edited in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class SoundItem
{
    public string Name;
    [SerializeField]
    public AudioClip Clip;
}
