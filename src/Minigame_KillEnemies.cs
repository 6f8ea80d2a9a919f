using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Minigame_KillEnemies : ChildMinigame
{
    [SerializeField] private List<GameObject> enemiesToKill = new List<GameObject>();
    private List<GameObject> enemyClones = new List<GameObject>();
    [SerializeField] private GameObject arrow;
    [SerializeField] private EnemyType enemyType;
    [SerializeField] private bool emitSmokeOnSpawn = true;
    private List<GameObject> arrows = new List<GameObject>();
    private MinigameMain main;
    private int numEnemiesToKill;

    public override void SetupMinigame()
    {
        if (MinigameMain.wonMinigame)
        {
            arrow.SetActive(false);
            return;
        }

        for (int i = 0; i < enemiesToKill.Count; i++)
        {
            var e = enemiesToKill[i];

            //Do stuff with arrows
            var arrowClone = Instantiate(arrow);
            arrowClone.transform.SetParent(enemyType == EnemyType.Leafly ? e.transform : e.transform.GetChild(0));
            arrowClone.name = "KillArrow";
            arrowClone.transform.position = arrowClone.transform.parent.position + Vector3.up * 1.25f;
            arrowClone.SetActive(true);
            arrows.Add(arrowClone);

            //Copy enemy and it's transform
            var enemyClone = Instantiate(e, e.transform.parent);
            enemyClone.SetActive(false);
            enemyClones.Add(enemyClone);
            for (int j = 0; j < enemyClone.transform.childCount; j++)
            {
                var origc = e.transform.GetChild(j);
                var copyc = enemyClone.transform.GetChild(j);

                arrowClone.transform.localRotation = origc.localRotation;
                copyc.localRotation = origc.localRotation;
            }
        }

        foreach (var arrow in arrows)
        {
            arrow.SetActive(false);
        }

        arrow.SetActive(false);
    }

    private void Awake()
    {
        main = GetComponent<MinigameMain>();

        arrow.SetActive(false);
        numEnemiesToKill = enemiesToKill.Count;
        main.objectiveTarget = numEnemiesToKill;
    }

    public override void ActivateMinigame()
    {
        foreach (var e in enemiesToKill)
        {
            if (e.gameObject)
            {
                e.gameObject.SetActive(false);
            }
        }

        enemiesToKill.Clear();

        foreach (var e in enemyClones)
        {
            e.SetActive(true);
            enemiesToKill.Add(e);

            if (emitSmokeOnSpawn)
            {
                e.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(5);
            }
        }

        enemyClones.Clear();

        foreach (var e in enemiesToKill)
        {
            //Copy enemy and it's transform
            var enemyClone = Instantiate(e, e.transform.parent);
            enemyClone.SetActive(false);
            enemyClones.Add(enemyClone);
            int i = 0;
            foreach (Transform t2 in enemyClone.transform)
            {
                var origc = e.transform.GetChild(i);
                var copyc = enemyClone.transform.GetChild(i);

                copyc.localRotation = origc.localRotation;
                i++;
            }
        }
    }

    public override void OnWinMinigame()
    {
        foreach (var a in arrows)
        {
            if (a)
            {
                a.SetActive(false);
            }
        }
    }

    public override void ResetMinigame()
    {
        if (main && main.minigameActivated)
        {
            foreach (var e in enemiesToKill)
            {
                if (e.gameObject)
                {
                    if (enemyType == EnemyType.Leafly)
                    {
                        var a = e.transform.Find("KillArrow");
                        
                        if (a)
                        {
                            a.gameObject.SetActive(false);
                        }
                    }
                    else if (enemyType == EnemyType.Pokeyprey)
                    {
                        if (e.transform.GetChild(0).Find("KillArrow"))
                        {
                            e.transform.GetChild(0).Find("KillArrow").gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    private enum EnemyType
    {
        Leafly,
        Pokeyprey
    }
}
