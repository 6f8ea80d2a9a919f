/*
 * Exposes a SoundOnClick method that has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISoundOnClick : MonoBehaviour
{
	public void SoundOnClick()
	{
	}
}
