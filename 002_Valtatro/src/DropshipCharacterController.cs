/*
 * Shows the current character's dropship model as a child of this object and plays its jump-out
 * sequence before the game starts. Awake builds the model, and each later character selection,
 * through the CharacterManager event hooked in Start, replaces it. Jump sets the animator's
 * JumpOut flag, schedules StartGame after the character's JumpTime and one camera shake per
 * StepShakes delay, and spawns the jump effect. When the game's FTU flag is set, Start schedules
 * Jump on its own after FtuAutoJumpDelay seconds. StartGame switches the GUI to Game, starts the
 * game, clears the account's FTU flag and resets JumpOut.
 */
using UnityEngine;

public class DropshipCharacterController : MonoBehaviour
{
	/// <summary>
	/// Taken from the current child model by SetCharacter; Jump, StartGame and SpawnEffect all rely
	/// on it.
	/// </summary>
	Animator animator;

	public float FtuAutoJumpDelay = 2.5f;

    GameObject character;

    private void Awake()
    {
        var character = Singleton<CharacterManager>.Instance.GetCurrentCharacter();
        SetCharacter(character);
    }

    private void Start()
    {
        Singleton<CharacterManager>.Instance.OnCharacterSelected += OnCharacterSelected;

        if (Singleton<GameManager>.Instance.Game.FTU)
        {
            Invoke("Jump", FtuAutoJumpDelay);
        }
    }
    
    public void Jump()
    {
        var character = Singleton<CharacterManager>.Instance.GetCurrentCharacter();
        DropshipCharacter dropshipCharacter = character.DropshipCharacter.GetComponent<DropshipCharacter>();
        
        animator.SetBool("JumpOut", true);
        Invoke("StartGame", dropshipCharacter.JumpTime);

        // Each StepShakes entry is a delay in seconds; two entries give two separate shakes.
        foreach (var step in dropshipCharacter.StepShakes)
        {
            Invoke("ShakeCamera", step);
        }

        SpawnEffect(dropshipCharacter.JumpEffect);
    }

    private void OnCharacterSelected(Character c)
    {
        SetCharacter(c);
    }

    private void ShakeCamera()
    {
        Singleton<CameraController>.Instance.Shake(0.15f, 1.4f);
    }

    private void StartGame()
    {
		Singleton<GUIController>.Instance.SetState(GUIController.GUIState.Game);
		Singleton<GameManager>.Instance.Game.Start();
        Singleton<AccountManager>.Instance.Account.ClearFTU();
		animator.SetBool("JumpOut", false);
	}

    private void SetCharacter(Character character)
    {
        // Only the first child is destroyed, so the old model is replaced rather than stacked.
        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }

        var characterGo = (GameObject)GameObject.Instantiate(character.DropshipCharacter);
        animator = characterGo.GetComponentInChildren<Animator>();
        characterGo.transform.parent = transform;
        characterGo.transform.localScale = Vector3.one;
        characterGo.transform.localPosition = Vector3.zero;
        characterGo.transform.localRotation = Quaternion.identity;
    }

    public void SpawnEffect(GameObject effect)
    {
        if (effect == null)
        {
            return;
        }

        GameObject go = Singleton<ObjectPool>.Instance.GetObject(effect, true);
        // Parented to the animated model so the effect follows it, but placed at this object's
        // position and rotation.
        go.transform.parent = animator.transform;
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
    }
}
