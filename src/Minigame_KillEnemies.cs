/*
 * Supplies the enemy-killing part of a MinigameMain. Awake sets the target to the number of listed
 * enemies, and SetupMinigame attaches a kill arrow to each enemy and keeps an inactive copy of
 * that enemy. ActivateMinigame hides the current enemies, swaps the copies in as the new enemies,
 * and makes fresh inactive copies for the next attempt. Arrows are parented to the enemy itself
 * for Leafly and to its first child for Pokeyprey, and OnWinMinigame and ResetMinigame hide them.
 */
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
            var enemy = enemiesToKill[i];

            //Do stuff with arrows
            var arrowClone = Instantiate(arrow);
            arrowClone.transform.SetParent(enemyType == EnemyType.Leafly ? enemy.transform : enemy.transform.GetChild(0));
            arrowClone.name = "KillArrow";
            arrowClone.transform.position = arrowClone.transform.parent.position + Vector3.up * 1.25f;
            arrowClone.SetActive(true);
            arrows.Add(arrowClone);

            //Copy enemy and it's transform
            var enemyClone = Instantiate(enemy, enemy.transform.parent);
            enemyClone.SetActive(false);
            enemyClones.Add(enemyClone);
            // Copies each child's local rotation from the original to the clone. The arrow's
            // rotation is also set on every pass, so it ends with the last child's rotation.
            for (int j = 0; j < enemyClone.transform.childCount; j++)
            {
                var originalChild = enemy.transform.GetChild(j);
                var cloneChild = enemyClone.transform.GetChild(j);

                arrowClone.transform.localRotation = originalChild.localRotation;
                cloneChild.localRotation = originalChild.localRotation;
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
        // Read in Awake, before ActivateMinigame refills the list, so the target is the count set
        // in the inspector.
        numEnemiesToKill = enemiesToKill.Count;
        main.objectiveTarget = numEnemiesToKill;
    }

    public override void ActivateMinigame()
    {
        foreach (var enemy in enemiesToKill)
        {
            if (enemy.gameObject)
            {
                enemy.gameObject.SetActive(false);
            }
        }

        // After this swap the list holds the live copies, so kills and resets act on them, and the
        // next attempt swaps in the copies made below.
        enemiesToKill.Clear();

        foreach (var enemy in enemyClones)
        {
            enemy.SetActive(true);
            enemiesToKill.Add(enemy);

            if (emitSmokeOnSpawn)
            {
                // The smoke comes from a ParticleSystem that must sit on each enemy's first child.
                enemy.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(5);
            }
        }

        enemyClones.Clear();

        foreach (var enemy in enemiesToKill)
        {
            //Copy enemy and it's transform
            var enemyClone = Instantiate(enemy, enemy.transform.parent);
            enemyClone.SetActive(false);
            enemyClones.Add(enemyClone);
            int i = 0;
            foreach (Transform child in enemyClone.transform)
            {
                var originalChild = enemy.transform.GetChild(i);
                var cloneChild = enemyClone.transform.GetChild(i);

                cloneChild.localRotation = originalChild.localRotation;
                i++;
            }
        }
    }

    public override void OnWinMinigame()
    {
        foreach (var killArrow in arrows)
        {
            if (killArrow)
            {
                killArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Arrows are hidden only while main reports the minigame active. MinigameMain.ResetMinigame
    /// calls this before clearing that flag, so the hiding also runs when time runs out.
    /// </summary>
    public override void ResetMinigame()
    {
        if (main && main.minigameActivated)
        {
            foreach (var enemy in enemiesToKill)
            {
                if (enemy.gameObject)
                {
                    if (enemyType == EnemyType.Leafly)
                    {
                        var killArrow = enemy.transform.Find("KillArrow");
                        
                        if (killArrow)
                        {
                            killArrow.gameObject.SetActive(false);
                        }
                    }
                    else if (enemyType == EnemyType.Pokeyprey)
                    {
                        if (enemy.transform.GetChild(0).Find("KillArrow"))
                        {
                            enemy.transform.GetChild(0).Find("KillArrow").gameObject.SetActive(false);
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
