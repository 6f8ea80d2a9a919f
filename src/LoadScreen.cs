/*
 * Each time it is enabled, gives every animator its array index as the Character parameter.
 */
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class LoadScreen : MonoBehaviour
{
    [SerializeField] Animator[] anims;

    void OnEnable()
    {
        for (int i = 0; i < anims.Length; i++)
        {
            anims[i].SetInteger("Character", i);
        }
    }
}
