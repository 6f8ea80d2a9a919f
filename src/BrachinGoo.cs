/*
 * Makes a tilemap into solid goo that hurts the player and kills any enemy whose EnvironmentKills
 * returns true. Start puts the tilemap hierarchy on layer 8 with solid edge colliders. LateUpdate
 * moves it to layer 9 while the player parasol stabs and back afterwards. isCollision remembers
 * the current layer, so the hierarchy is walked only when the state changes.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class BrachinGoo : MonoBehaviour {

    bool isCollision = true;
    STETilemap tilemap;

    void Start() {
        tilemap = GetComponent<STETilemap>();

        // Tilemaps already on layer 8 keep their existing collider setup.
        if (gameObject.layer != 8) {
            SetLayerRecursively(gameObject, 8);
            tilemap.Collider2DType = e2DColliderType.EdgeCollider2D;
            tilemap.IsTrigger = false;
            transform.tag = "BrachinGoo";
        }
    }

    void SetLayerRecursively(GameObject obj, int newLayer) {
        if (null == obj) {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform) {
            if (null == child) {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    void LateUpdate() {
        if (Player.instance.parasolStabbing && isCollision) {
            isCollision = false;
            SetLayerRecursively(gameObject, 9);
        }
        else if (!Player.instance.parasolStabbing && !isCollision) {
            isCollision = true;
            SetLayerRecursively(gameObject, 8);
        }
    }

    /// <summary>
    /// A player whose stab is above the first contact point escapes damage. Any other player
    /// contact hurts the player and returns. Every other collider goes on to KillIfKillable.
    /// </summary>
    void OnCollision(Collision2D collision) {
        if (collision.transform.CompareTag("Player")) {
            if (!Player.instance.parasolStabbing || (Player.instance.parasolStabbing && !Player.instance.CheckIfStabIsAbovePosition(collision.contacts[0].point.y))) {
                Player.instance.TakeDamage(transform.position, false, false);
                return;
            }
        }
        KillIfKillable(collision.collider);
    }

    void KillIfKillable(Collider2D collision) {
        if (collision.CompareTag("Enemy")) {
            IKillable enemy = collision.gameObject.GetComponent<IKillable>();
            if (enemy != null) {
                // Kill
                if (enemy.EnvironmentKills())
                    enemy.Kill();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        OnCollision(collision);
    }

    void OnCollisionStay2D(Collision2D collision) {
        OnCollision(collision);
    }

    void OnTriggerEnter2D(Collider2D collision) {
        KillIfKillable(collision);
    }

    void OnTriggerStay2D(Collider2D collision) {
        KillIfKillable(collision);
    }
}
