/*
 * Switches the player between four character bodies and plays the swap effects. Start resets the
 * player material's shader values, calls the checkpoint respawn hook, caches each swap particle
 * renderer with its original sorting order, and then shows the body for Player.currentCharacter.
 * SwapToCharacter hides the old body and updates the shared static Player.currentCharacter. It
 * then recolours and emits particles, plays the swap sound, shows the new body, fires the
 * "SwapCharacter" event and blinks the material. The material blink is a short single-colour blink
 * or, for a barrier that allows further swaps, a cycle through all four colours.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(Player))]
public class CharacterSwapping : MonoBehaviour
{
	Player player;

	/// <summary>
	/// Number of particles each system emits per swap.
	/// </summary>
	int smokeEmission = 10;

	// CHARACTER PARTICLES
	[SerializeField] ParticleSystem[] swapParticles;
	/// <summary>
	/// These are inspector sorting orders, stored so that swimming can add the sprite's order on
	/// top of them without losing the base value.
	/// </summary>
	int[] swapParticleSortOrders;

	[SerializeField] ParticleSystem swapAir;
	ParticleSystemRenderer swapAirRenderer;
	int swapAirSortOrder;

	ParticleSystemRenderer[] swapParticleRenderers;

	public GameObject sweat;

	//CHARACTER BODIES
	[SerializeField] GameObject[] characters;

	[SerializeField] Color[] characterColors;
	/// <summary>
	/// Drives the material tint, while characterColors drives the particle start colours; both are
	/// indexed by Player.currentCharacter, 0 to 3.
	/// </summary>
	Dictionary<int, Color> charColors = new Dictionary<int, Color>{ {0, Color.red},
															 {1, Color.blue},
															 {2, Color.green},
															 {3, Color.yellow}
	};

	public Material playerMaterial;

	void Start()
	{
		playerMaterial.SetFloat("_defaultColorAmount", 1f);
		playerMaterial.SetFloat("_grayScaleAmount", 0f);

		if (CheckpointManager.instance)
		{
			CheckpointManager.instance.OnRespawn();
		}
		player = GetComponent<Player>();

		swapAirRenderer = swapAir.GetComponent<ParticleSystemRenderer>();
		swapAirSortOrder = swapAirRenderer.sortingOrder;
		swapParticleRenderers = new ParticleSystemRenderer[swapParticles.Length];
		for (int i = 0; i < swapParticleRenderers.Length; i++)
		{
			swapParticleRenderers[i] = swapParticles[i].GetComponent<ParticleSystemRenderer>();
		}
		// Read before SetParticleColors first runs, because that method overwrites sortingOrder
		// while the player is swimming.
		swapParticleSortOrders = new int[swapParticles.Length];
		for (int i = 0; i < swapParticleRenderers.Length; i++)
		{
			swapParticleSortOrders[i] = swapParticleRenderers[i].sortingOrder;
		}
		SetCharacterOnAwake();
		SetMaterialColor();
	}

	void EmitSwapParticles()
	{
		for (int i = 0; i < swapParticles.Length; i++)
		{
			// The first system is the ground puff, so it only fires when grounded; in the air
			// swapAir fires instead, placed half a unit toward moveDirection.
			if (i == 0)
			{
				if (player.controller.collisions.below)
				{
					swapParticles[i].Emit(smokeEmission);
				}
				else
				{
					swapAir.Emit(smokeEmission);
					swapAir.gameObject.transform.localPosition = Vector3.zero + Vector3.right * player.moveDirection * .5f;

					if (player.swimming)
					{
						// While swimming the puff is drawn just in front of the player sprite,
						// behind the ground layer.
						swapAirRenderer.sortingLayerName = "BehindGround";
						swapAirRenderer.sortingOrder = player.sprite.sortingOrder + 1;
					}
					else
					{
						swapAirRenderer.sortingLayerName = "ParticlesMain";
						swapAirRenderer.sortingOrder = swapAirSortOrder;
					}
				}
			}
			else
			{
				swapParticles[i].Emit(smokeEmission);
			}

		}
	}

	public void SwapToCharacter(int character, bool canSwapAgainAfter = true, bool isBarrier = false)
	{
		if (player.dead)
		{
			return;
		}

		// Set on every call, even when the character does not change, so a barrier can lock or
		// unlock swapping.
		Player.canSwapCharacter = canSwapAgainAfter;

		// Choosing the current character skips the body change, particles and sound, but the blink
		// below still plays.
		if (character != Player.currentCharacter)
		{
			characters[Player.currentCharacter].SetActive(false);

			// A negative index leaves currentCharacter as it is, so the same body is hidden and
			// shown again with the full swap effects.
			if (character >= 0)
				Player.currentCharacter = character;

			SetParticleColors();
			EmitSwapParticles();
			AudioManager.instance.PlaySound(SoundEffects.Player, "CharacterSwap", false, 0f, 1f);
			characters[Player.currentCharacter].SetActive(true);

			//EVENT
			player.main["SwapCharacter"].Invoke();
		}

		if (isBarrier)
			CharacterSwapUI.instance.OnEnterBarrier(canSwapAgainAfter, true);

		// The rainbow cycle is used only for barriers that leave swapping enabled; every other
		// case gets the single-colour blink.
		if (isBarrier && canSwapAgainAfter)
			BlinkOnRainbowBarrier();
		else
			BlinkOnCharacterSwap();
	}

	void SetCharacterOnAwake()
	{
		// Body 0 is hidden first; if currentCharacter is 0 the last line shows it again.
		characters[0].SetActive(false);

		SetParticleColors();

		characters[Player.currentCharacter].SetActive(true);
	}

	void SetParticleColors()
	{
		for (int i = 0; i < swapParticles.Length; i++)
		{
			var main = swapParticles[i].main;
			main.startColor = characterColors[Player.currentCharacter];
			swapParticleRenderers[i].sortingLayerName = (player.swimming) ? "BehindGround" : "ParticlesMain";
			swapParticleRenderers[i].sortingOrder = (player.swimming) ? player.sprite.sortingOrder + swapParticleSortOrders[i] : swapParticleSortOrders[i];
		}
		var air = swapAir.main;
		air.startColor = characterColors[Player.currentCharacter];
	}

	void SetMaterialColor()
	{
		var color = charColors[Player.currentCharacter];
		playerMaterial.SetColor("_Color", color);
	}

	void BlinkOnCharacterSwap()
	{
		SetMaterialColor();

		playerMaterial.DOKill();
		playerMaterial.SetFloat("_defaultColorAmount", 1f);
		// Fades _defaultColorAmount from 1 to 0 in 0.1 s and back in 0.1 s, so the tint flashes
		// for 0.2 s.
		playerMaterial.DOFloat(0f, "_defaultColorAmount", .1f).SetEase(Ease.Linear).OnComplete(() => playerMaterial.DOFloat(1f, "_defaultColorAmount", .1f).SetEase(Ease.Linear));
	}

	void BlinkOnRainbowBarrier()
	{
		// Running tweens are completed first, so the sequence starts from their end values. It
		// runs fade-out, four colour steps and fade-in at 0.08 s each, 0.48 s in all.
		playerMaterial.DOKill(true);
		var seq = DOTween.Sequence().SetTarget(playerMaterial);

		var off = playerMaterial.DOFloat(0f, "_defaultColorAmount", .08f).SetEase(Ease.Linear);
		seq.Append(off);
		for (int i = 0; i < 4; i++)
		{
			var color = charColors[i];
			var col = playerMaterial.DOColor(color, "_Color", .08f).SetEase(Ease.Linear);
			seq.Append(col);
		}
		var on = playerMaterial.DOFloat(1f, "_defaultColorAmount", .08f).SetEase(Ease.Linear);
		seq.Append(on);
	}
}
